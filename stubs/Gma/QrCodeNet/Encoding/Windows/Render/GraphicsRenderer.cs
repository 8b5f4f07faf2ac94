// Stand-in for Gma.QrCodeNet's GraphicsRenderer: draws a QR matrix with System.Drawing and saves it to a stream.
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public class GraphicsRenderer
    {
        private readonly FixedModuleSize m_Size;

        public GraphicsRenderer(FixedModuleSize size)
        {
            m_Size = size;
        }

        public void WriteToStream(BitMatrix matrix, ImageFormat imageFormat, Stream stream)
        {
            int module = m_Size.ModuleSize;
            int quietZone = (int)m_Size.QuietZoneModules;
            int side = (matrix.Width + 2 * quietZone) * module;
            using (Bitmap image = new Bitmap(side, side))
            {
                using (Graphics g = Graphics.FromImage(image))
                {
                    // Black on white is fixed here; Gma's renderer can be given dark and light
                    // brushes, by default black and white.
                    g.Clear(Color.White);
                    for (int x = 0; x < matrix.Width; x++)
                    {
                        for (int y = 0; y < matrix.Width; y++)
                        {
                            if (matrix[x, y])
                            {
                                g.FillRectangle(Brushes.Black, (x + quietZone) * module, (y + quietZone) * module, module, module);
                            }
                        }
                    }
                }
                image.Save(stream, imageFormat);
            }
        }
    }
}
