// Stand-in for IIS's Microsoft.Web.Administration.ConfigurationElement: an element of the configuration file, attributes by name.
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ConfigurationElement
    {
        internal readonly XElement Element;

        internal ConfigurationElement(XElement element)
        {
            Element = element;
        }

        public object this[string attributeName]
        {
            // Gives the raw attribute string, or null if the attribute is absent; the IIS class
            // returns the schema-typed value or its default, so (bool) casts fail here.
            get { return (string)Element.Attribute(attributeName); }
            set { Element.SetAttributeValue(attributeName, value is bool ? ((bool)value ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture)); }
        }

        public ConfigurationElement GetChildElement(string elementName)
        {
            return new ConfigurationElement(Child(Element, elementName));
        }

        public ConfigurationElementCollection GetCollection(string collectionName)
        {
            return new ConfigurationElementCollection(Child(Element, collectionName));
        }

        internal static XElement Child(XElement parent, string name)
        {
            XElement child = parent.Element(name);
            if (child == null)
            {
                child = new XElement(name);
                parent.Add(child);
            }
            return child;
        }
    }
}
