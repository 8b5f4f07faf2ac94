// Stand-in for IIS's Microsoft.Web.Administration.Configuration: the sections of one configuration file, or of one location in it.
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    /// <summary>
    /// Accepts any section path and adds the missing location and section elements to the XML,
    /// unlike IIS, which throws for an undeclared section.
    /// </summary>
    public class Configuration
    {
        private readonly XElement root;
        private readonly string locationPath;

        internal Configuration(XElement root, string locationPath)
        {
            this.root = root;
            this.locationPath = locationPath;
        }

        public ConfigurationSection GetSection(string sectionPath)
        {
            return GetSection(sectionPath, locationPath);
        }

        /// <summary>The section's element ("system.webServer/caching" is caching under system.webServer), made when missing.</summary>
        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            XElement parent = root;
            if (!string.IsNullOrEmpty(locationPath))
            {
                parent = root.Elements("location").FirstOrDefault(e => (string)e.Attribute("path") == locationPath);
                if (parent == null)
                {
                    parent = new XElement("location", new XAttribute("path", locationPath));
                    root.Add(parent);
                }
            }
            foreach (string name in sectionPath.Split('/'))
                parent = ConfigurationElement.Child(parent, name);
            return new ConfigurationSection(parent);
        }
    }
}
