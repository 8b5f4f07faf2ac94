/*
 * Checks QRCodeHelper against the QR standard. A PNG written to disk must decode, through ZXing's
 * BarcodeReader, back to the same text. Text beyond what any QR code can hold must make the helper
 * return false.
 */
using System.Drawing;
using System.IO;
using Xunit;
using ZXing;

namespace Captcha.Tests
{
    public class QRCodeHelperTests
    {
        [Fact]
        public void FileHoldsPngWhoseQrDecodesToText()
        {
            const string text = "http://mobile.lanmeria.example/tp1160.htm#u=demo&a=&an=&d=localhost&vd=";
            // A random name in the temp folder keeps test runs from overwriting each other's file.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            try
            {
                Assert.True(QRCodeHelper.CreateQRCodeFile(text, file));
                using (var image = new Bitmap(file))
                {
                    Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, image.RawFormat);
                    // This round trip proves the image is a QR code of the whole text, not just a
                    // readable PNG.
                    Assert.Equal(text, new BarcodeReader().Decode(image).Text);
                }
            }
            finally
            {
                // The file is removed even when an assertion fails.
                File.Delete(file);
            }
        }

        [Fact]
        public void TextTooLongForQrGivesFalse()
        {
            // The largest QR code holds 2953 bytes in byte mode, and lowercase letters need byte
            // mode, so 3000 of them cannot fit. The helper must answer false, and must not throw.
            Assert.False(QRCodeHelper.GetQRCode(new string('a', 3000), new MemoryStream()));
        }
    }
}
