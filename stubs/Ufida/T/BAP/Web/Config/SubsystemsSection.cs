// Stand-in for the platform's web.config section of a subsystem (Ufida.T.BAP.Web.Config.SubsystemsSection).
namespace Ufida.T.BAP.Web.Config
{
    public class SubsystemsSection : System.Configuration.ConfigurationSection
    {
        public ConfigList<SubsystemElement> Subsystems { get; } = new ConfigList<SubsystemElement>();
    }
}
