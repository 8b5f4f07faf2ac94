// Stand-in for the platform's constants (Ufida.T.EAP.Aop.Util.Constants): the service configuration file that a server
// process names before it starts (the stand-in's server finds services by reflection, not by this file).
namespace Ufida.T.EAP.Aop.Util
{
    public static class Constants
    {
        public static string ServiceConfigFile;
    }
}
