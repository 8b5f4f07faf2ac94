/*
 * Runs the check-code page on a hand-built HttpContext that has an in-process session and a
 * response filter to capture the body. It then checks three things: the five-character code is
 * kept in the session, no cookie carries it, and the body decodes as a 63 by 22 image.
 */
using System.Drawing;
using System.IO;
using System.Web;
using System.Web.SessionState;
using Xunit;

namespace Captcha.Tests
{
    public class CheckCodeTests
    {
        [Fact]
        public void PageKeepsFiveCharacterCodeInTheSessionAndSendsOnlyTheGif()
        {
            var context = new HttpContext(new HttpRequest("checkcode.aspx", "http://localhost/checkcode.aspx", ""), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s1", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            var output = new MemoryStream();
            // The filter takes the bytes written to the response once it is flushed, so they can
            // be decoded as an image afterwards.
            context.Response.Filter = output;

            new CheckCode().ProcessRequest(context);
            context.Response.Flush();

            Assert.Matches("^[0-9A-Z]{5}$", (string)context.Session["CheckCode"]);
            Assert.DoesNotContain("CheckCode", context.Response.Cookies.AllKeys);
            Assert.Equal("image/Gif", context.Response.ContentType);
            using (var image = Image.FromStream(new MemoryStream(output.ToArray())))
            {
                Assert.Equal(63, image.Width);
                Assert.Equal(22, image.Height);
            }
        }
    }
}
