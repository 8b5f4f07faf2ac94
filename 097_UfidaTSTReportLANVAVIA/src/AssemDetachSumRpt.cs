/*
 * Configures a simple-search report: it supplies no filter context and attaches client-side script
 * handlers to two search controls.
 */
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.WebControls;
using System.Web.UI.WebControls;
using Ufida.T.LANVAVIA.UA;
using Ufida.T.BAP.Web;

namespace Ufida.T.ST.Report.LANVAVIA
{
    public class AssemDetachSumRpt:SCMReportWithSimpleSearch
    {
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
        protected override void RegisterEventAndHandleSimpleSearch()
        {
            // The checkbox is looked up by field name, and the null check skips the wiring when
            // the search form has no such control.
            CheckBox ctl_IsReverse = SearchManager.FindFilterControlByName<CheckBox>("IsReverse");
            if (ctl_IsReverse != null)
            {
                ctl_IsReverse.Attributes["onclick"] = "IsReverseClicked()";
            }
            RefComboBox[] ctl_Inventory = SearchManager.FindBetweenControl<RefComboBox>("Inventory.Code");
            if (ctl_Inventory != null)
            {               
                // Only the first control of the between pair, the range start, gets the
                // reference-changed callback; the end control is left as it is.
                RefComboBox ctl_Inv1 = ctl_Inventory.GetValue(0) as RefComboBox;
                ctl_Inv1.OnRefChanged = "InventoryRefClicked";
            }    
        }
    }
}
