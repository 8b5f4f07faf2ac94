/*
 * Backs the edit card for report templates. The base card controller handles loading and saving,
 * while the overrides add the page script and register client handler names for header and
 * body-grid events. Two Ajax methods let that script look up a DTO's table name and the DTO name
 * of a report relation entity. IDToName maps a bundle field ID to its select field name.
 */
using System;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.Util.Log;
using AjaxPro;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.EAP.Aop;


namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.ReportTemplateEdit")]
    public class ReportTemplateEditController : BaseInfoCardController<IReportTemplateService, ReportTemplate>
    {
        #region 导入className文件
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(ControllerConfigFolder + "../Js/ReportTemplateEdit.js");
        }
        #endregion

        #region 方法
        //由ID得到对应Name
        private string IDToName(ReportTemplate dto, object id)
        {
            // Compares IDs as strings and returns the first field that matches, or null when none
            // does.
            foreach (ReportField field in dto.BundleFields)
            {
                if (field.ID.ToString().Equals(id.ToString()))
                {
                    return field.SelectFieldName;
                }
            }
            return null;
        }
        protected override void SetToolbarState()
        {
        }
        #endregion

        #region 虚方法
        protected override void SetVoucherControlState()
        {
        }
        protected override void SetVoucherState()
        {
           
        }

        #endregion

        #region 事件
        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            // The header events are set through SetFieldValue by name. BeforeCellEdit is attached
            // only to Tables[0], the first body grid.
            VoucherInfo.SetFieldValue("OnBodyRefChanged", "OnBodyRefChangedHandler");
            VoucherInfo.SetFieldValue("OnCellValueChanged", "OnCellValueChanged");
            VoucherInfo.Tables[0].SetFieldValue("BeforeCellEdit", "BeforeCellEdit");
            VoucherInfo.OnRefChanged = "OnRefChangedHandler";
        }
        #endregion

        #region Ajax回调
        [AjaxMethod]
        public string GetTableNameByDTOName(string dtoName)
        {
            IDTOObjService ser = ServiceFactory.getService<IDTOObjService>();
            // A null name is treated as empty and quotes are doubled. The method returns the first
            // row's TableName, or an empty string when no row matches.
            UFTable dt = ser.FindTable("TableName", "Name='" + (dtoName ?? "").Replace("'", "''") + "'");
            if (dt != null && dt.Count>0) return dt.DataTable.Rows[0]["TableName"].ToString();
            else return "";
        }
        [AjaxMethod]
        public string GetDTONameByEntityName(string reportName, string entityName)
        {
            IReportService service = ServiceFactory.getService<IReportService>();
            // The report service resolves which DTO name the given entity has within the named
            // report.
            return service.GetReportRelationEntityDTOName(reportName, entityName);
        }
        #endregion
    }
}
