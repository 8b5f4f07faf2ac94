// Stand-in for the platform's control settings of a query item (Ufida.T.EAP.MetaInfo.SearchItemCtrlInfoAA).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class SearchItemCtrlInfoAA : Ufida.T.EAP.Domains.DTO
    {
        public bool AllowEdit { get; set; }
        public string ControlType { get; set; }
        public object DropDownPanelID { get; set; }
        public string DropDownStyle { get; set; }
        public string DropDownWhere { get; set; }
        public string DtoName { get; set; }
        public string EnumName { get; set; }
        public string ExpressionName { get; set; }
        public object IdSearchInfo { get; set; }
        public object ItemId { get; set; }
        public int MaxLength { get; set; }
        public string OnClientClick { get; set; }
        public int Precision { get; set; }
        public int PrefixCheckCtrlStyle { get; set; }
        public string PrefixCheckCtrlStylename { get; set; }
        public bool PropTitleCanChange { get; set; }
        public string RefAddPage { get; set; }
        public string RefDataSource { get; set; }
        public string RefPage { get; set; }
        public string RefShowField { get; set; }
        public string RefWhere { get; set; }
        public string SelectButtonItems { get; set; }
        public int Status1 { get; set; }
        public string ValueType { get; set; }
    }
}
