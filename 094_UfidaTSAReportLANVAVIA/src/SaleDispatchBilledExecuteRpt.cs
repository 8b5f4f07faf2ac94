/*
 * Sets up the billed sale dispatch execution report. It handles drill-down links and report
 * parameters. Links with code st1021 that point to dispatch records dated before the system in-use
 * date are redirected to SYS0932 with its localized title. Two parameters are defined, and the one
 * for grouping only by order code gets default 1 when the single group column is SaleOrder.code.
 */
using System;
using System.Web;
using System.Web.UI;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Report.LANVAVIA;
using Ufida.T.SA.Interface;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Web;
using Ufida.T.LANVAVIA.Util;
using Ufida.T.EAP.ReportModel;
using Ufida.T.SM.IVUap.Temp;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Query.DTO;
using Ufida.T.BAP.Base.Auth;
using Ufida.T.EAP.Framework.DataStruct;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.Report.Model;
using Ufida.T.SA.Report.Interface;
using Ufida.T.EAP.LANVAVIA.Report;
using Ufida.T.EAP.LANVAVIA.Report.Auth;

namespace Ufida.T.SA.Report.LANVAVIA
{
    public class SaleDispatchBilledExecuteRpt : SAReportWithSimpleSearchBase, Ufida.T.BAP.Web.Report.IBeforeAssociate
    {
        #region IBeforeAssociate 成员
        /// <summary>
        /// Only st1021 links are examined, and the record Id comes from the ID query key. Any other
        /// code returns the URL, code and title unchanged.
        /// </summary>
        public string[] BeforeAssociate(Ufida.T.BAP.Web.Util.UrlInfo url, string code, string title)
        {
            string rDRecorddateStr = null;
            string Id = url.QueryString["ID"];
            if (code.ToLower() == "st1021")
            {
                // Quotes are doubled because the Id goes inside a quoted FindTable condition.
                string safeId = Id == null ? null : Id.Replace("'", "''");
                Ufida.T.ST.Interface.ISaleDispatch srdService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.ST.Interface.ISaleDispatch)) as Ufida.T.ST.Interface.ISaleDispatch;
                UFTable resultTable = srdService.FindTable("[RDRecordDTO].VoucherDate", string.Format("[RDRecordDTO].Id='{0}'", safeId));
                if (resultTable.Count > 0)
                {
                    rDRecorddateStr = resultTable[0][0].ToString();
                }
                ISaleOptionService saleOptionService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISaleOptionService)) as ISaleOptionService;
                DateTime currentDate = saleOptionService.GetSystemInuseDate();
                // The redirect needs a found date that is strictly earlier than the in-use date.
                // An empty lookup keeps the original code and title.
                if (!string.IsNullOrEmpty(rDRecorddateStr) && Convert.ToDateTime(rDRecorddateStr) < currentDate)
                {
                    code = "SYS0932";
                    title = HttpContext.GetGlobalResourceObject("SA", "ClientTip_Common_PSSaleDispatchVoucherEditTitle").ToString();
                    url.QueryString["mId"] = "SYS0932";
                }
            }
            return new string[] { url.ToString(), code, title };
        }
        #endregion
        /// <summary>
        /// Unlike the delivery report, the base parameters are not added here. When grouping only
        /// by order code, the second-to-last parameter is set to 1, which relies on
        /// "groupByOnlyOrderCode" being added just before "reporttype".
        /// </summary>
        protected override void AddAndSetReportParameterDefine()
        {
            GroupColumnInfoCollection columnInfos = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(Context.ReportSolution);
            Context.ReportHelper.AddParameterDefinition("groupByOnlyOrderCode", 0, TDataType.Int);  //不仅按照订单编号分组
            Context.ReportHelper.AddParameterDefinition("reporttype", Context.ReportHelper.ReportType, TDataType.Int);
            ReportParameter parameter = new ReportParameter();
            if (columnInfos != null && columnInfos.GroupColumnInfos.Count == 1)
            {
                if (columnInfos.GroupColumnInfos[0].FieldName == "SaleOrder.code")
                {
                    // For example, with 2 definitions, index 0 gets default 1. With fewer than 2
                    // nothing changes, and any other single grouping column keeps 0.
                    int defLength = Context.ReportHelper.ReportParameters.Count;
                    if (defLength > 1)
                    {
                        Context.ReportHelper.ReportParameters[defLength - 2].DefaultValue = 1;
                    }
                }
            }
            else
            {
                parameter = new ReportParameter("groupByOnlyOrderCode", "0");
            }
        }
    }
}
