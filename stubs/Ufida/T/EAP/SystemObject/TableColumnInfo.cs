// Stand-in for the platform's column of a voucher grid (Ufida.T.EAP.SystemObject.TableColumnInfo).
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
    public class TableColumnInfo : Ufida.T.EAP.SystemObject.TongGrid.TableColumnInfo
    {
        public bool AllowColumnPaste { get; set; }
        public bool IsLinkField { get; set; }
        public Ufida.T.EAP.Domains.EnumItem DropDownStyleEnu { get; set; }
        public Ufida.T.EAP.Domains.EnumItem FormatEnu { get; set; }
        public string DynPropertyString { get; set; }
        public bool MustRender { get; set; }
        public string RefWhere { get; set; }
        public string DropDownWhere { get; set; }
        public string SumOrder { get; set; }
        /// <summary>Whether the user may change the property (Visible, AllowNone, ...): the definition's "AllowDefine.&lt;prop&gt;" field, true when unset.</summary>
        public bool getAllowDefineProp(string prop)
        {
            object value = GetDynamicFieldValue("AllowDefine." + prop);
            return value == null || System.Convert.ToBoolean(value);
        }
        public void SaveDynPropertyToField(string field) { SetFieldValue(field, DynamicFieldsXml.ToXml(this)); }
    }
}
