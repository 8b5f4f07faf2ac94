/*
 * Tests of site start-up and of what a visitor meets before signing in. The first test invokes
 * global_asax's non-public Application_Start by reflection, with a null sender, and checks the
 * flags and converter it leaves set. The others use a fresh Browser with no session.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Net;
using Ufida.T.EAP.AppStore.LANVAVIA;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MessageCenter.Interface;
using Xunit;

namespace Site.Tests
{
    [Collection("site")]
    public class StartTests
    {
        [Fact]
        public void ApplicationStartRunsToItsEnd()
        {
            // Application_Start is an instance method that is not public, so it has to be found
            // with these binding flags.
            typeof(global_asax).GetMethod("Application_Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new global_asax(), new object[] { null, EventArgs.Empty });

            Assert.True(InitWebAppManager.Initialized);
            Assert.Equal(typeof(string), AjaxPro.DTOConverter.DtoFieldTypeProvider(typeof(EnumItem), "Name"));
            Assert.True(MessageCenterService.HostStarted);
        }

        [Fact]
        public void GateRefusesThePortalBeforeSignInAndLetsTheCaptchaThrough()
        {
            var browser = new Browser();
            Assert.Contains("alert('没有登录，请登录。')", browser.Text("default.aspx"));
            Assert.Contains("top.location.href = '/login.aspx'", browser.Text("default.aspx"));

            using (HttpWebResponse captcha = browser.Send("checkcode.aspx"))
            {
                Assert.Equal(HttpStatusCode.OK, captcha.StatusCode);
                Assert.Equal("image/Gif", captcha.ContentType);
                // The captcha response must create the ASP.NET session cookie but set no CheckCode
                // cookie.
                Assert.NotNull(browser.Cookies.GetCookies(new Uri(SiteFixture.Root))["ASP.NET_SessionId"]);
                Assert.Null(captcha.Cookies["CheckCode"]);
            }
        }

        [Fact]
        public void LoginQrCodeIsAPngUnderUserFiles()
        {
            var browser = new Browser();
            // The login page is sent as referer, and the reply body is the image's URL path.
            string url = browser.Text("checkcode.aspx?loginqrcode=1", referer: SiteFixture.Root + "login.aspx");

            Assert.Matches("^/UserFiles/[0-9A-F]{32}\\.png$", url);
            byte[] png = browser.Bytes(url);
            // The first four bytes must be the PNG signature: 0x89 followed by 'P', 'N', 'G'.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
        }
    }
}
