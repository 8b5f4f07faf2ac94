/*
 * Lists the entities related to a report, filtered to one report when the request names it.
 */
using System;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.EAP.Data;

namespace Ufida.T.IDE.LANVAVIA.Report
{
    [ClientObject("Ufida.T.IDE.Client.ReportRelationEntityList")]
    public class ReportRelationEntityListController : BaseInfoListController<IReportRelationEntityService, ReportRelationEntityDTO>
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(this.ControllerConfigFolder + "../Js/ReportRelationEntityList.js");
        }

 
        /// <summary>
        /// 覆盖分页方法
        /// </summary>
        /// <param name="selectedFields"></param>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            if (this.AjaxActionContext.RequestData.ContainsKey("ReportName"))
            {
                // A ReportName in the request replaces the incoming filter entirely, and the
                // results are ordered by JoinType and then EntityName. Doubled quotes keep the
                // name inside the literal, so O'Neil becomes O''Neil.
                whereOql = "1=1 and ReportName='" + Convert.ToString(this.AjaxActionContext.RequestData["ReportName"]).Replace("'", "''") + "' order by JoinType,EntityName ";
                
            }
            return base.FindPage(selectedFields, whereOql);
        }


    }
}
