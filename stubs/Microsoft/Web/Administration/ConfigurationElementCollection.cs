// Stand-in for IIS's Microsoft.Web.Administration.ConfigurationElementCollection: the entries (add, ...) of a collection element.
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.Web.Administration
{
    public class ConfigurationElementCollection : ConfigurationElement
    {
        internal ConfigurationElementCollection(XElement element) : base(element)
        {
        }

        public void Clear()
        {
            Element.RemoveNodes();
        }

        public ConfigurationElement CreateElement(string elementTypeName)
        {
            return new ConfigurationElement(new XElement(elementTypeName));
        }

        public ConfigurationElement AddAt(int index, ConfigurationElement element)
        {
            XElement before = Element.Elements().ElementAtOrDefault(index);
            if (before == null)
                Element.Add(element.Element);
            else
                before.AddBeforeSelf(element.Element);
            return element;
        }
    }
}
