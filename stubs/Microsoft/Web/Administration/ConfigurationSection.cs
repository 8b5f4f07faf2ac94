// Stand-in for IIS's Microsoft.Web.Administration.ConfigurationSection: a section element of the configuration file.
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ConfigurationSection : ConfigurationElement
    {
        internal ConfigurationSection(XElement element) : base(element)
        {
        }
    }
}
