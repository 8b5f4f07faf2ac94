// Stand-in for the platform's editing settings of a search item (Ufida.T.EAP.QueryExt.DTO.SearchItemCtrlInfo).
using System;

namespace Ufida.T.EAP.QueryExt.DTO
{
    [Serializable]
    public class SearchItemCtrlInfo
    {
        public ControlType ControlType { get; set; }
        public PrefixCheckCtrlStyle PrefixCheckCtrlStyle { get; set; }
        public object ID { get; set; }
        public bool CanSQL { get; set; }
        public bool ShowComboButton { get; set; }
        public bool ShowRefButton { get; set; }
        public bool AllowAdd { get; set; }
        public bool AllowEdit { get; set; }
        public string RefWhere { get; set; }
        public string DropDownStyle { get; set; }
        public string DropDownPanelID { get; set; }
        public string ValueType { get; set; }
        public string EnumName { get; set; }
        public int MaxLength { get; set; }
        public string DtoName { get; set; }
        public string RefDataSource { get; set; }
    }
}
