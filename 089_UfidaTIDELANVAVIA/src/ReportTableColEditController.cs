/*
 * Serves the edit page for a single report table column. InitControl limits the Parent reference
 * to header or bundle columns of the solution given by the SolutionID query-string value. It shows
 * the ControlledKey reference only when that solution's search has at least one non-system
 * CheckBox item. The Ajax methods look up the main entity, generate columns from a DTO property,
 * and delete a column.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Linq;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.IDE.Client.Common;
using System.Collections;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using AjaxPro;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Base;

namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// ReportTableCol编辑页面的交互逻辑
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.ReportTableColEdit")]
    public class ReportTableColEditController : BaseInfoCardController<IReportTableColService, ReportTableCol>
    {
        /// <summary>
        /// 引入模型层面的客户端脚本
        /// </summary>
        protected override void ImportJsFile()
        {
            // UMP里默认会引入新增、编辑页面对应模型层面的Js文件，如果需自行处理，可以时重载此方法，但要自行调用 AddJsFile 增加对应Js文件
            // 注意，引入的文件应该是本页面共用的，而不是本人自己写的

            // 标准引入（无需特殊处理），新增、编辑页面默认会引入模型层面目录下的标准JS文件
            base.ImportJsFile();
            // 自行增加（每增加一个文件，调用一次）
            AddJsFile(ControllerConfigFolder + @"../Js/ReportTableColEdit.js");
        }
        /// <summary>
        /// 获取模型的主实体
        /// </summary>
        /// <param name="solutionId"></param>
        /// <returns></returns>
        [AjaxMethod]
        public string GetReportMainEntity(string solutionId)
        {
            // An empty or null ID returns "" without a service call; otherwise the main entity is
            // found through the solution's Name, and a missing entity also gives "".
            if (string.IsNullOrEmpty(solutionId))
                return "";
            var reportService = ServiceFactory.getService<IReportService>();
            var rpSol = reportService.GetReportSolution(solutionId);
            var mainReportEntity = reportService.GetReportMainEntity(rpSol.Name);
            return mainReportEntity == null ? "" : mainReportEntity.DTOName;
        }

        [AjaxMethod]
        public IList<ReportTableCol> GenerateTableColByDTOProperty(string propertyId, int showIndex, string selectFieldName, string solutionId, string reportName)
        {
            IReportTemplateService rService = ServiceFactory.getService<IReportTemplateService>();
            return rService.GenerateTableColByDTOProperty(propertyId, showIndex, selectFieldName, solutionId, reportName);
        }
        protected override void SetToolbarState()
        {
        }

        /// <summary>
        /// 设置表头字段的状态
        /// </summary>
        protected override void SetVoucherControlState()
        {
        }


        /// <summary>
        /// Without a SolutionID in the query string, the condition 1=2 matches nothing, so the
        /// Parent reference offers no rows. With one, only header or bundle columns of that
        /// solution are offered, with single quotes doubled.
        /// </summary>
        protected override void InitControl()
        {
            base.InitControl();
            LabelControlInfo tempInfo = base.VoucherInfo.FindLabelControl("Parent");
            if (tempInfo != null)
            {
                String whereStr = " 1=2";
                if (!String.IsNullOrEmpty(Request.QueryString["SolutionID"]))
                {
                    whereStr = "(IsHeader=1 or IsBundle=1) and ideap_reportsolution='" + Request.QueryString["SolutionID"].Replace("'", "''") + "'";
                }
                tempInfo.SetFieldValue("DropDownWhere", whereStr);
                tempInfo.SetFieldValue("RefWhere", whereStr);
            }
            // ControlledKey starts hidden. It becomes visible, with the same filter for its
            // drop-down and its reference, only when the count query finds at least one non-system
            // CheckBox item in the search named by the solution's SearchName.
            tempInfo = base.VoucherInfo.FindLabelControl("ControlledKey");
            if (tempInfo != null)
            {
                tempInfo.Visible = false;
                if (!String.IsNullOrEmpty(Request.QueryString["SolutionID"]))
                {
                    String whereStr = "controlType='CheckBox' and IsSystem=0 and SearchId=(SELECT Id FROM EAP_SearchInfo_Ext WHERE name=(select SearchName from eap_reportsolution where id='" + Request.QueryString["SolutionID"].Replace("'", "''") + "'))";
                    ISearchItemService service = ServiceFactory.getService(typeof(ISearchItemService)) as ISearchItemService;
                    int count = service.FindTotalCount(new SearchItemAA(), whereStr);
                    if (count > 0)
                    {
                        tempInfo.Visible = true;
                        tempInfo.SetFieldValue("DropDownWhere", whereStr);
                        tempInfo.SetFieldValue("RefWhere", whereStr);
                    }
                }
            }

        }


        protected override void SetVoucherState()
        {
        }
        /// <summary>
        /// An empty or null ID is ignored; otherwise the service's DeleteCurAndSysTableCol does the
        /// deletion.
        /// </summary>
        [AjaxMethod]
        public void Delete(string id)
        {
            if (String.IsNullOrEmpty(id))
                return;
            var iService = ServiceFactory.getService<IReportTableColService>();
            iService.DeleteCurAndSysTableCol(id);

        }
    }
}
