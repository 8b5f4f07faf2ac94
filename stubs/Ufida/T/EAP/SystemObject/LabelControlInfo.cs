// Stand-in for the platform's voucher head field (label control) (Ufida.T.EAP.SystemObject.LabelControlInfo).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.SystemObject
{
    [Serializable]
    public class LabelControlInfo : Ufida.T.EAP.Domains.DTO
    {
        public string DropDownWhere { get; set; }
        public string RefWhere { get; set; }
        public string RefShowField { get; set; }
        public Ufida.T.EAP.Domains.EnumItem FormatEnu { get; set; }
        /// <summary>The id of the definition a designer deletes through this part: its own.</summary>
        public object DeleteID { get { return ID; } }
        public bool AddReadOnly { get; set; }
        public bool AllowUserDef { get; set; }
        public bool RecordValue { get; set; }
        public bool Enable { get; set; }
        public string DtoProp { get; set; }
        /// <summary>Whether the user may change the property (Visible, AllowNone, ...): the definition's "AllowDefine.&lt;prop&gt;" field, true when unset.</summary>
        public bool getAllowDefineProp(string prop)
        {
            object value = GetDynamicFieldValue("AllowDefine." + prop);
            return value == null || System.Convert.ToBoolean(value);
        }
        public bool AllowNone { get; set; }
        public bool AllowZero { get; set; }
        public string ControlID { get; set; }
        public string ControlType { get; set; }
        public EnumItem ControlTypeEnu { get; set; }
        public int CtlIndex { get; set; }
        public string DefaultValue { get; set; }
        public string DropDownPanelID { get; set; }
        public bool EditReadOnly { get; set; }
        public string EnumName { get; set; }
        public string Expression { get; set; }
        public string FieldName { get; set; }
        public string FieldType { get; set; }
        public EnumItem FieldTypeEnu { get; set; }
        public string Format { get; set; }
        public int Height { get; set; }
        public object LabelID { get; set; }
        public int Left { get; set; }
        public int MaxLength { get; set; }
        public string OriginalTitle { get; set; }
        public int Precision { get; set; }
        public string RefDTOName { get; set; }
        public string RefDataSource { get; set; }
        public string RefLinkField { get; set; }
        public string RefPage { get; set; }
        public bool ShowSysField { get; set; }
        public string SysPropValue { get; set; }
        public object TabID { get; set; }
        public int TabIndex { get; set; }
        public string TabPageName { get; set; }
        public string Title { get; set; }
        public int Top { get; set; }
        public string UserCheck { get; set; }
        /// <summary>Shown on the card; a new field is (a part that makes one sets only the fields it hides, 088 VoucherBP).</summary>
        public bool Visible { get; set; } = true;
        public object VoucherID { get; set; }
        public int Width { get; set; }
    }
}
