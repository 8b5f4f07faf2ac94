/*
 * Adds voucher-design commands to the development menu of a voucher page. After the base handler
 * runs, and only when dev is set, it appends eighteen items in three groups split by dash-text
 * separators. The groups are voucher settings and printing, then entity, voucher, toolbar, column
 * and search management with SQL export and a new tab, and finally report creation. Ids carry no
 * context suffix.
 */
namespace Ufida.T.IDE.LANVAVIA
{
    using Ufida.T.BAP.Web.Base.ObjectInfo;
    using Ufida.T.EAP.AppBase;

    /// <summary>
    /// 单据页工具条
    /// </summary>
    public class VoucherDevToolBar : DevToolBar, IAppHandler
    {
        #region IAppHandler 实现

        public override void AppEventHandler(object sender, AppEventArgs e)
        {
            // The base call must come first because dev is read right after it; a null dev leaves
            // the menu without these items.
            base.AppEventHandler(sender, e);
            if (dev != null)
            {
                // This appends to dev.Items without a null check, so the base handler must leave a
                // list in place.
                dev.Items.Add(new ToolbarItemInfo { Text = "单据基本信息", Id = "devVoucherInfo", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "单据编码设置", Id = "devVoucherCodeSetting", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "单据设计", Id = "devVoucherDesign", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "审核设置", Id = "devVoucherAuditSetting", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "单据消息设置", Id = "devVoucherMessageSetting", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "打印管理中心", Id = "devPrintCenter", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "打印模板", Id = "devPrintTemplate", HasEvent = true });
                // Separator items are plain entries with dash text; their numbered Ids keep every
                // Id in the list distinct.
                dev.Items.Add(new ToolbarItemInfo { Text = "---------------------", Id = "devline1", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "实体管理", Id = "devDTOManage", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "单据管理", Id = "devVoucherInfoManage", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "工具条管理", Id = "devToolBarManage", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "栏目管理", Id = "devColumnSetManage", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "查询管理", Id = "devSearchManage", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "导出Sql脚本", Id = "devEmitSqlText", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "导出Sql脚本差异", Id = "devEmitDiffSqlText", HasEvent = true });
                // Unlike the list page's voucher group, this menu offers devNewTab and has no
                // devNewMenu.
                dev.Items.Add(new ToolbarItemInfo { Text = "新建页签", Id = "devNewTab", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "---------------------", Id = "devline2", HasEvent = true });
                // Report creation comes last, after the second separator.
                dev.Items.Add(new ToolbarItemInfo { Text = "创建报表", Id = "devGenerateDetailTable", HasEvent = true });
            }
        }

        #endregion
    }
}
