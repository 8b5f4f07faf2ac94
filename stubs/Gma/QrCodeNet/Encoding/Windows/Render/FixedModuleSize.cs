// Stand-in for Gma.QrCodeNet's FixedModuleSize: pixels a module and the quiet zone of the rendered image.
namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public class FixedModuleSize
    {
        public FixedModuleSize(int moduleSize, QuietZoneModules quietZoneModules)
        {
            ModuleSize = moduleSize;
            QuietZoneModules = quietZoneModules;
        }

        public int ModuleSize { get; private set; }

        public QuietZoneModules QuietZoneModules { get; private set; }
    }
}
