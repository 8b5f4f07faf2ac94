// Stand-in for the platform's web configuration reader (Ufida.T.BAP.Web.Config.WebConfig): the subsystem (module, page controller)
// sections of web.config. This site's web.config declares none.
namespace Ufida.T.BAP.Web.Config
{
    public static class WebConfig
    {
        public static SubsystemsSection GetSubsystemSection(string subsystemName)
        {
            return System.Web.Configuration.WebConfigurationManager.GetSection("subsystems/" + subsystemName) as SubsystemsSection;
        }
    }
}
