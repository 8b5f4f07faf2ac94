/*
 * Encodes a text string as a QR code PNG and writes it to a stream or to a new file. It uses
 * error-correction level M, 3-pixel modules and a two-module quiet zone.
 */
using System.Web;
using System.Drawing.Imaging;
using System.IO;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;

public class QRCodeHelper
{
    public static bool CreateQRCodeFile(string strContent, string strFilePath)
    {
        bool rtn = false;
        // File.Create makes or overwrites the file; if encoding fails, the file is left empty and
        // false is returned.
        System.IO.FileStream fs = System.IO.File.Create(strFilePath);
        rtn = GetQRCode(strContent, fs);
        fs.Close();
        return rtn;
    }

    public static bool GetQRCode(string strContent, System.IO.Stream ms)
    {
        ErrorCorrectionLevel eccLevel = ErrorCorrectionLevel.M;
        string text = strContent;
        QuietZoneModules qzm = QuietZoneModules.Two;
        int moduleSize = 3;

        var qrEncoder = new QrEncoder(eccLevel);
        QrCode qrCode;
        if (qrEncoder.TryEncode(text, out qrCode))
        {
            var render = new GraphicsRenderer(new FixedModuleSize(moduleSize, qzm));
            render.WriteToStream(qrCode.Matrix, ImageFormat.Png, ms);
        }
        else
        {
            return false;
        }
        return true;
    }
}
