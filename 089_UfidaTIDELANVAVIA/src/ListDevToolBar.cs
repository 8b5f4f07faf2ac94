/*
 * Extends the development menu on list pages. After the base handler runs, it appends a fixed
 * sequence of items to the dev entry: archive-list commands first, then voucher-list commands,
 * split by separator items whose text is dashes. Every Id carries a suffix naming its context,
 * _InArchiveList or _InVoucherList. The suffix keeps Ids distinct where the same command appears
 * in both groups, such as toolbar management, column management or SQL export.
 */
namespace Ufida.T.IDE.LANVAVIA
{
    using Ufida.T.BAP.Web.Base.ObjectInfo;
    using Ufida.T.EAP.AppBase;

    /// <summary>
    /// 列表页工具条
    /// </summary>
    public class ListDevToolBar : DevToolBar, IAppHandler
    {
        #region IAppHandler 实现

        public override void AppEventHandler(object sender, AppEventArgs e)
        {
            // This runs first so that dev reflects the base handler's work; if dev is still null
            // afterwards, this override adds nothing.
            base.AppEventHandler(sender, e);
            if (dev != null)
            {
                // This appends to dev.Items without a null check, so the base handler must leave a
                // list in place. Items keep the order of these Adds.
                dev.Items.Add(new ToolbarItemInfo { Text = "档案基本信息", Id = "devBaseInfo_InArchiveList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "档案编码设置", Id = "devBaseInfoCodeSetting_InArchiveList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "档案设计", Id = "devBaseInfoDesign_InArchiveList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "栏目管理", Id = "devColumnSetManage_InArchiveList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "参照管理", Id = "devBaseInfoRefManage_InArchiveList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "工具条管理", Id = "devToolBarManage_InArchiveList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "导出Sql脚本", Id = "devEmitSqlText_InArchiveList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "导出Sql脚本差异", Id = "devEmitDiffSqlText_InArchiveList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "修改菜单信息", Id = "devNewMenu_InArchiveList", HasEvent = true });
                // The voucher-list group starts here. It has largely the same commands as
                // VoucherDevToolBar, but with devNewMenu instead of devNewTab.
                dev.Items.Add(new ToolbarItemInfo { Text = "单据基本信息", Id = "devVoucherInfo_InVoucherList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "单据编码设置", Id = "devVoucherCodeSetting_InVoucherList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "单据设计", Id = "devVoucherDesign_InVoucherList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "审核设置", Id = "devVoucherAuditSetting_InVoucherList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "单据消息设置", Id = "devVoucherMessageSetting_InVoucherList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "打印管理中心", Id = "devPrintCenter_InVoucherList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "打印模板", Id = "devPrintTemplate_InVoucherList", HasEvent = true });
                // Separators are ordinary items with HasEvent true. The numbers in devline1 and
                // devline2 keep their Ids distinct.
                dev.Items.Add(new ToolbarItemInfo { Text = "---------------------", Id = "devline1_InVoucherList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "实体管理", Id = "devDTOManage_InVoucherList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "单据管理", Id = "devVoucherInfoManage_InVoucherList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "工具条管理", Id = "devToolBarManage_InVoucherList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "栏目管理", Id = "devColumnSetManage_InVoucherList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "查询管理", Id = "devSearchManage_InVoucherList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "导出Sql脚本", Id = "devEmitSqlText_InVoucherList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "导出Sql脚本差异", Id = "devEmitDiffSqlText_InVoucherList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "修改菜单信息", Id = "devNewMenu_InVoucherList", HasEvent = true });
                dev.Items.Add(new ToolbarItemInfo { Text = "---------------------", Id = "devline2_InVoucherList", HasEvent = true });
                // Report creation sits alone after the second separator, last in the list.
                dev.Items.Add(new ToolbarItemInfo { Text = "创建报表", Id = "devGenerateDetailTable_InVoucherList", HasEvent = true });
            }
        }

        #endregion
    }
}
