// Stand-in for Gma.QrCodeNet's QuietZoneModules: the width of the light border, in modules.
namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public enum QuietZoneModules
    {
        Zero = 0,
        Two = 2,
        Four = 4
    }
}
