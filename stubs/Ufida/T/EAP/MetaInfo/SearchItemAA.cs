// Stand-in for the platform's item of a query scheme (Ufida.T.EAP.MetaInfo.SearchItemAA).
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
    public class SearchItemAA : Ufida.T.EAP.Domains.DTO
    {
        public string RepelGroup { get; set; }
        public bool AllowEdit { get; set; }
        public string BeginDefault { get; set; }
        public string BeginDefaultText { get; set; }
        public bool CanFilterSearch { get; set; }
        public bool CanGroupSum { get; set; }
        public bool CanSQL { get; set; }
        public object ColumnName { get; set; }
        public string CompareSign { get; set; }
        public string ControlType { get; set; }
        /// <summary>The item's property path; empty until set (a voucher's copy rewrites it on every item).</summary>
        public string DTOProp { get; set; } = "";
        public object DropDownPanelID { get; set; }
        public string DropDownStyle { get; set; }
        public string DropDownWhere { get; set; }
        public string DtoName { get; set; }
        public string EndDefault { get; set; }
        public string EndDefaultText { get; set; }
        public string EnumName { get; set; }
        public string ExpressionName { get; set; }
        public string FieldName { get; set; }
        public string FieldTitle { get; set; }
        public string FieldType { get; set; }
        public bool FilterReadOnly { get; set; }
        public object IdSearchInfo { get; set; }
        public object Idcontorlinfo { get; set; }
        public bool IsBetween { get; set; }
        public bool IsNotNullValue { get; set; }
        public bool IsSystem { get; set; }
        public string LinkSign { get; set; }
        public int MaxLength { get; set; }
        public string OnClientClick { get; set; }
        public int OrderNum { get; set; }
        public int Precision { get; set; }
        public int PrefixCheckCtrlStyle { get; set; }
        public string PrefixCheckCtrlStylename { get; set; }
        public bool PropTitleCanChange { get; set; }
        public string RefAddPage { get; set; }
        public string RefDataSource { get; set; }
        /// <summary>The path of the item's reference; empty until set, as DTOProp.</summary>
        public string RefDtoProp { get; set; } = "";
        public string RefPage { get; set; }
        public string RefShowField { get; set; }
        public string RefWhere { get; set; }
        public object SearchId { get; set; }
        public string SelectButtonItems { get; set; }
        public int Status1 { get; set; }
        public string ValueType { get; set; }
        public int WhereOrder { get; set; }
    }
}
