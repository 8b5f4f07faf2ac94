// Stand-in for the platform's voucher template (Ufida.T.EAP.SystemObject.VoucherInfo).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.SystemObject
{
    [Serializable]
    public class VoucherInfo : Ufida.T.EAP.Domains.DTO
    {
        public string OnRefChanged { get; set; }
        public string OnRefClick { get; set; }
        public string OnRefClicked { get; set; }
        public string OnValueChange { get; set; }
        public bool ShowFoot { get; set; }

        /// <summary>The table of the voucher by name (any case), or null.</summary>
        public TableInfo FindTable(string name)
        {
            return Tables.Find(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase));
        }
        public List<Ufida.T.EAP.Domains.DTO> WebControls { get; set; } = new List<Ufida.T.EAP.Domains.DTO>();
        public int ColCount { get; set; }
        public string DtoName { get; set; }
        public bool IsAllowUDI { get; set; }
        public List<LabelControlInfo> LabelControls { get; set; } = new List<LabelControlInfo>();
        public int TFlag { get; set; }
        public List<TableInfo> Tables { get; set; } = new List<TableInfo>();
        public List<TabInfo> Tabs { get; set; } = new List<TabInfo>();
        public string Title { get; set; }
        public int VoucherStyle { get; set; }

        /// <summary>The head field whose name (or id) is the one given, null if none.</summary>
        public LabelControlInfo FindLabelControl(string id)
        {
            return LabelControls.Find(l => string.Equals(l.Name, id, StringComparison.OrdinalIgnoreCase) || (l.ID != null && string.Equals(l.ID.ToString(), id, StringComparison.OrdinalIgnoreCase)));
        }
        public bool IsAllowUDIForMultiTabs { get; set; }

        /// <summary>Each element under the root of the XML held in the field becomes a dynamic field of that name (the element itself).</summary>
        public void LoadDynPropertyFromField(string fieldName, bool overwrite)
        {
            string xml = GetFieldValue(fieldName) as string;
            if (string.IsNullOrEmpty(xml))
                return;
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(xml);
            foreach (System.Xml.XmlNode node in doc.DocumentElement.ChildNodes)
                if (node is System.Xml.XmlElement && (overwrite || GetFieldValue(node.Name) == null))
                    SetFieldValue(node.Name, node);
        }
    }
}
