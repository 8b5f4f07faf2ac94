// Stand-in for Gma.QrCodeNet's BitMatrix: the dark (true) and light modules of a QR symbol, without quiet zone.
namespace Gma.QrCodeNet.Encoding
{
    public class BitMatrix
    {
        private readonly bool[,] m_Modules;

        internal BitMatrix(bool[,] modules)
        {
            m_Modules = modules;
        }

        public int Width
        {
            get { return m_Modules.GetLength(0); }
        }

        public bool this[int i, int j]
        {
            get { return m_Modules[i, j]; }
        }
    }
}
