// Stand-in for Gma.QrCodeNet's QrEncoder: hands the encoding on to the QRCoder package (NuGet).
using QRCoder;
using QRCoder.Exceptions;

namespace Gma.QrCodeNet.Encoding
{
    public class QrEncoder
    {
        // QRCoder's module matrix carries a quiet zone of 4 modules on each side.
        private const int QRCoderQuietZone = 4;

        private readonly ErrorCorrectionLevel m_ErrorCorrectionLevel;

        public QrEncoder(ErrorCorrectionLevel errorCorrectionLevel)
        {
            m_ErrorCorrectionLevel = errorCorrectionLevel;
        }

        public bool TryEncode(string content, out QrCode qrCode)
        {
            qrCode = null;
            QRCodeData data;
            try
            {
                using (QRCodeGenerator generator = new QRCodeGenerator())
                {
                    data = generator.CreateQrCode(content, (QRCodeGenerator.ECCLevel)m_ErrorCorrectionLevel);
                }
            }
            catch (DataTooLongException)
            {
                return false;
            }
            int width = data.ModuleMatrix.Count - 2 * QRCoderQuietZone;
            bool[,] modules = new bool[width, width];
            for (int y = 0; y < width; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    modules[x, y] = data.ModuleMatrix[y + QRCoderQuietZone][x + QRCoderQuietZone];
                }
            }
            qrCode = new QrCode(new BitMatrix(modules));
            return true;
        }
    }
}
