// Stand-in for Gma.QrCodeNet's QrCode: an encoded symbol, read through its Matrix.
namespace Gma.QrCodeNet.Encoding
{
    public class QrCode
    {
        internal QrCode(BitMatrix matrix)
        {
            Matrix = matrix;
        }

        public BitMatrix Matrix { get; private set; }
    }
}
