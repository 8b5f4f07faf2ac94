/*
 * Customizes a simple-search report by removing the conditions on the two warehouse filter
 * controls and supplying no filter context.
 */
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Base.Report;
using Ufida.T.LANVAVIA.UA;
using Ufida.T.BAP.Web;
using System.Web.UI.WebControls;
using Ufida.T.BAP.Base.Plugin.Interface;
using Ufida.T.EAP.DataBridge.Interface.BizRuleExplainer;
using Ufida.T.EAP.WebControls;

namespace Ufida.T.ST.Report.LANVAVIA
{
    class TransVoucherDetailRpt : SCMReportWithSimpleSearch
    {
        public override void InitReportControl()
        {
            // The base setup runs first, so the cleared conditions below replace anything the base
            // put on the two controls.
            base.InitReportControl();
            MultiRefTextBox ctl_InWarehouse = SearchManager.FindFilterControlByName<MultiRefTextBox>("InWarehouse.ID");
            MultiRefTextBox ctl_OutWarehouse = SearchManager.FindFilterControlByName<MultiRefTextBox>("OutWarehouse.ID");
            // Each control is changed only if the search form has it. Empty drop-down and
            // reference conditions leave the inbound and outbound warehouse pickers without any
            // restriction from these properties.
            if (ctl_InWarehouse != null)
            {
                ctl_InWarehouse.DropDownWhere = string.Empty;
                ctl_InWarehouse.RefWhere = string.Empty;
            }
            if (ctl_OutWarehouse != null)
            {
                ctl_OutWarehouse.DropDownWhere = string.Empty;
                ctl_OutWarehouse.RefWhere = string.Empty;
            }
        }
        /// <summary>
        ///  处理过滤排除列 过滤的业务参数 查询过滤 数据范围过滤 权限过滤
        /// </summary>
        /// <returns>权限优先（行过滤，字段过滤）报表过滤（本来就是无效的） 
        /// 界面没有版本号 所以在此事件中取不到 配置版本 子任务功能号
        /// </returns>
        public override FilterContext GetFilterContext()
        {
            return null;            
        }
    }
}
