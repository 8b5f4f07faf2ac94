// Stand-in for the platform's web.config element collections (Ufida.T.BAP.Web.Config): elements by name, null for a name not there.
using System.Collections.Generic;

namespace Ufida.T.BAP.Web.Config
{
    public class ConfigList<T> : List<T> where T : ConfigItem
    {
        public T this[string name]
        {
            get { return Find(e => e.Name == name); }
        }
    }

    public class ConfigItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class SubsystemElement : ConfigItem
    {
        public ConfigList<ModuleElement> Modules { get; } = new ConfigList<ModuleElement>();
    }

    public class ModuleElement : ConfigItem
    {
        public ConfigList<ControllerElement> Controllers { get; } = new ConfigList<ControllerElement>();
    }

    public class ControllerElement : ConfigItem
    {
        public string ViewName { get; set; }
        public ConfigList<ConfigItem> ControllerProperties { get; } = new ConfigList<ConfigItem>();
    }
}
