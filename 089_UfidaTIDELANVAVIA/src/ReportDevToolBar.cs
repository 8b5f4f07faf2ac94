/*
 * Adds report-design commands to the development menu. Once the base handler has run, and only if
 * dev is set, it appends eleven items: global report settings, entity relations, query and
 * secondary filters, report columns, menu, privilege, toolbar management and SQL export. Ids carry
 * no context suffix.
 */
namespace Ufida.T.IDE.LANVAVIA
{
    using Ufida.T.BAP.Web.Base.ObjectInfo;
    using System.Web;
    using Ufida.T.EAP.AppBase;


    /// <summary>
    /// 报表开发工具条
    /// </summary>
    public class ReportDevToolBar : DevToolBar, IAppHandler
    {
        #region IAppHandler 实现

        public override void AppEventHandler(object sender, AppEventArgs e)
        {
            // The base handler runs first so that dev reflects its result. The toolbar and SQL
            // export Ids here repeat those used by VoucherDevToolBar.
            base.AppEventHandler(sender, e);
            if (dev != null)
            {
                dev.Items.Add(new ToolbarItemInfo { Text = "报表全局设置", Id = "devRptTptSetting", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "查看报表实体关系", Id = "devRptRelationList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "新增关联实体", Id = "devRptRelationCard", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "新增查询带入项", Id = "devRptSearchFilterCard", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "新增二次过滤项", Id = "devRptSecondFilterCard", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "新增报表栏目", Id = "devRptColumnCard", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "菜单", Id = "devRptMenu", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "权限", Id = "devRptPrivilege", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "工具条管理", Id = "devToolBarManage", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "导出Sql脚本", Id = "devEmitSqlText", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "导出Sql脚本差异", Id = "devEmitDiffSqlText", HasEvent = true });
            }
        }

        #endregion
    }
}
