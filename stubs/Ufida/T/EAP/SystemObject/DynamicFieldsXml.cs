// Part of the stand-in for the platform's voucher metadata (no platform type): the dynamic fields of a voucher part
// as the XML text its DynPropertyString keeps (<DynProperty><Item><Key>..</Key><Value>..</Value></Item>...</DynProperty>: the key
// first and the value last in each item, as 089's grid-column card reads it).
using System.Xml.Linq;

namespace Ufida.T.EAP.SystemObject
{
    internal static class DynamicFieldsXml
    {
        public static string ToXml(Ufida.T.EAP.Domains.DTO dto)
        {
            var root = new XElement("DynProperty");
            for (int i = 0; i < dto.DynamicPropertyKeys.Count; i++)
                root.Add(new XElement("Item", new XElement("Key", dto.DynamicPropertyKeys[i]), new XElement("Value", dto.DynamicPropertyValues[i] ?? "")));
            return root.ToString(SaveOptions.DisableFormatting);
        }
    }
}
