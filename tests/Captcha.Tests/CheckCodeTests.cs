/*
 * Runs the CheckCode handler in memory and checks the captcha it sends. The request is built with
 * plain HttpRequest and HttpResponse objects, so no web server is needed. The test then checks the
 * code cookie, the content type and the size of the GIF image in the body.
 */
using System.Drawing;
using System.IO;
using System.Web;
using Xunit;

namespace Captcha.Tests
{
    public class CheckCodeTests
    {
        [Fact]
        public void PageSendsFiveCharacterCodeInCookieAndAsGif()
        {
            var context = new HttpContext(new HttpRequest("checkcode.aspx", "http://localhost/checkcode.aspx", ""), new HttpResponse(new StringWriter()));
            var output = new MemoryStream();
            // The filter stream collects the bytes the response writes, so the image can be read
            // back after the flush below.
            context.Response.Filter = output;

            new CheckCode().ProcessRequest(context);
            context.Response.Flush();

            // The cookie must hold exactly five characters, each a digit or an uppercase letter.
            Assert.Matches("^[0-9A-Z]{5}$", context.Response.Cookies["CheckCode"].Value);
            // Assert.Equal compares strings ordinally, so the handler must set this exact casing.
            Assert.Equal("image/Gif", context.Response.ContentType);
            using (var image = Image.FromStream(new MemoryStream(output.ToArray())))
            {
                Assert.Equal(63, image.Width);
                Assert.Equal(22, image.Height);
            }
        }
    }
}
