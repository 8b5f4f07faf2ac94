// Stand-in for the platform's column of a grid (Ufida.T.EAP.SystemObject.TongGrid.TableColumnInfo).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.SystemObject.TongGrid
{
    [Serializable]
    public class TableColumnInfo : Ufida.T.EAP.Domains.DTO
    {
        public bool AddCopyData { get; set; }
        public bool AllowNull { get; set; }
        public bool AllowSorting { get; set; }
        public bool AllowTotal { get; set; }
        public bool AllowUserDef { get; set; }
        public bool AllowUserDelete { get; set; }
        public bool AllowZero { get; set; }
        public int ColIndex { get; set; }
        public string ColumnType { get; set; }
        public EnumItem ColumnTypeEnu { get; set; }
        public string DefaultValue { get; set; }
        public int DefineLevel { get; set; }
        public string DropDownPanelID { get; set; }
        public string DropDownStyle { get; set; }
        public string DtoProp { get; set; }
        public string EnumName { get; set; }
        public string Expression { get; set; }
        public string FieldName { get; set; }
        public string FieldType { get; set; }
        public EnumItem FieldTypeEnu { get; set; }
        public string FixedValue { get; set; }
        public string Format { get; set; }
        public bool IsI18NField { get; set; }
        public bool IsUserDef { get; set; }
        public int MaxLength { get; set; }
        public bool MonetaryAmountInWords { get; set; }
        public int MustShow { get; set; }
        public string OriginalTitle { get; set; }
        public int Precision { get; set; }
        public bool ReadOnly { get; set; }
        public string RefDataSource { get; set; }
        public string RefDtoName { get; set; }
        public string RefLinkField { get; set; }
        public string RefPage { get; set; }
        public string RefShowField { get; set; }
        public bool ShowSysField { get; set; }
        public bool Sizeable { get; set; }
        public int SortDirection { get; set; }
        public string SysPropValue { get; set; }
        public object TableID { get; set; }
        public string Title { get; set; }
        public string UserCheck { get; set; }
        public string UserPrompt { get; set; }
        public bool Visible { get; set; }
        public object VoucherID { get; set; }
        public int Width { get; set; }
        public string RefWhere { get; set; }
        public string DropDownWhere { get; set; }
    }
}
