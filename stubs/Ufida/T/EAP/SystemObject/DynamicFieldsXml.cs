// Part of the stand-in for the platform's voucher metadata (no platform type): the dynamic fields of a voucher part
// as the XML text its DynPropertyString keeps (<DynProperty><Item Key=".." Value=".."/>...</DynProperty>).
using System.Xml.Linq;

namespace Ufida.T.EAP.SystemObject
{
    internal static class DynamicFieldsXml
    {
        public static string ToXml(Ufida.T.EAP.Domains.DTO dto)
        {
            var root = new XElement("DynProperty");
            for (int i = 0; i < dto.DynamicPropertyKeys.Count; i++)
                root.Add(new XElement("Item", new XAttribute("Key", dto.DynamicPropertyKeys[i]), new XAttribute("Value", dto.DynamicPropertyValues[i] ?? "")));
            return root.ToString(SaveOptions.DisableFormatting);
        }
    }
}
