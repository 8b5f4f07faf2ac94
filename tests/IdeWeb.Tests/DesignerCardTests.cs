/*
 * Integration tests of the designer's card controllers. Each card is driven through
 * ReportCardTests.Post with the controller, an action (New, Save, Load or Delete) and an anonymous
 * object of arguments: New's Data gives a blank DTO, the test fills it and saves it, and Load
 * reads it back for the asserts. A second save is used to check what the cards refuse, by the
 * exception's message or its inner exception's message. One test switches customer development on
 * in sm_accinformation and removes the setting in finally.
 */
using System;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.IDE.Interface;
using Ufida.T.IDE.LANVAVIA;
using Xunit;

// One test at a time: a test switches the account's customer development on, which the other tests' saves read.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The designer's cards (089 over 088/068) posted as the ajaxpro handler posts them: vouchers with their tabs, fields and grid
// columns, privilege trees and their menus' rights, a menu's toolbars and their buttons, lookups, view modules with their
// parameters, view sets with their items.
public class DesignerCardTests
{
    /// <summary>
    /// Eight hex characters of a new GUID shared by every test in the class, added to codes and
    /// names so that rows saved in earlier runs do not collide.
    /// </summary>
    private static readonly string run = Guid.NewGuid().ToString("N").Substring(0, 8);

    [Fact]
    public void VoucherCardSavesItsTabFieldAndGridColumnAndRefusesTheNameTwice()
    {
        // NodeValue root opens a new card at the root of the tree.
        var dto = (VoucherInfo)ReportCardTests.Post(new VoucherEditController(), "New", new { NodeValue = "root" }).Data;
        dto.Name = "IdeVch" + run;
        dto.Title = "单据" + run;
        dto.DtoName = "IdeVch" + run + "DTO";
        var tab = new TabInfo { Name = "head", Title = "表头" };
        tab.LabelControls.Add(new LabelControlInfo { Name = "Code", Title = "编码", FieldName = "Code" });
        dto.Tabs.Add(tab);
        var table = new TableInfo { Name = "Details", Title = "明细" };
        table.Columns.Add(new TableColumnInfo { Name = "Qty", Title = "数量", FieldName = "Qty" });
        dto.Tables.Add(table);
        ReportCardTests.Post(new VoucherEditController(), "Save", new { dto });

        var back = (VoucherInfo)ReportCardTests.Post(new VoucherEditController(), "Load", new { ID = dto.ID }).Data;
        Assert.Equal("head", back.Tabs.Single().Name);
        Assert.Equal("编码", back.LabelControls.Single().Title);
        Assert.Equal("数量", back.Tables.Single().Columns.Single().Title);
        // Clearing the ID makes the next Save add a second voucher with the same name instead of
        // updating the first.
        dto.ID = null;
        // Assert.Throws needs the exception's type to be exactly Exception, not a subclass, and
        // its message is the duplicate-name text.
        Assert.Equal("单据名称不能重复", Assert.Throws<Exception>(() => ReportCardTests.Post(new VoucherEditController(), "Save", new { dto })).Message);
    }

    /// <summary>The database's sessions left in a transaction that a failed statement ended, which nothing has rolled back.</summary>
    private static int SessionsLeftInAFailedTransaction()
    {
        // Counts the current database's sessions in the 'idle in transaction (aborted)' state.
        return Convert.ToInt32(Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue(
            "select count(*) from pg_stat_activity where datname = current_database() and state = 'idle in transaction (aborted)'"));
    }

    [Fact]
    public void AVoucherSaveThatFailsOnAGridColumnLeavesNoTransactionOpenAndTheCorrectedSaveGoesThrough()
    {
        var dto = (VoucherInfo)ReportCardTests.Post(new VoucherEditController(), "New", new { NodeValue = "root" }).Data;
        dto.Name = "IdeVchRetry" + run;
        dto.Title = "单据" + run;
        var table = new TableInfo { Name = "Details", Title = "明细" };
        var column = new TableColumnInfo { Name = "Qty", Title = new string('数', 201), FieldName = "Qty" }; // longer than a title is kept
        table.Columns.Add(column);
        dto.Tables.Add(table);
        // Records the count before the failing save, so sessions already in that state do not
        // affect the check.
        int left = SessionsLeftInAFailedTransaction();
        Assert.ThrowsAny<Exception>(() => ReportCardTests.Post(new VoucherEditController(), "Save", new { dto }));
        // The same count afterwards means the failed save left no session stuck in an aborted
        // transaction.
        Assert.Equal(left, SessionsLeftInAFailedTransaction());
        column.Title = "数量";
        // The same dto, with the title corrected, saves successfully.
        ReportCardTests.Post(new VoucherEditController(), "Save", new { dto });

        var back = (VoucherInfo)ReportCardTests.Post(new VoucherEditController(), "Load", new { ID = dto.ID }).Data;
        back.Title = "单据改" + run;
        // Gives the added column its own ID, and a title of 201 characters, so the update of an
        // existing voucher fails on the new column.
        var added = new TableColumnInfo { ID = Guid.NewGuid().ToString(), Name = "Price", Title = new string('价', 201), FieldName = "Price" };
        back.Tables.Single().Columns.Add(added);
        Assert.ThrowsAny<Exception>(() => ReportCardTests.Post(new VoucherEditController(), "Save", new { dto = back }));
        Assert.Equal(left, SessionsLeftInAFailedTransaction());
        added.Title = "单价";
        ReportCardTests.Post(new VoucherEditController(), "Save", new { dto = back });
        back = (VoucherInfo)ReportCardTests.Post(new VoucherEditController(), "Load", new { ID = dto.ID }).Data;
        Assert.Equal("单据改" + run, back.Title);
        // After the failed update and the corrected one, both the new title and the two columns
        // are stored; the titles are sorted so the stored order does not matter.
        Assert.Equal(new[] { "单价", "数量" }, back.Tables.Single().Columns.Select(c => c.Title).OrderBy(t => t).ToArray());
    }

    [Fact]
    public void VoucherCardOffersAnEntitysPropertiesAsTextBoxColumnsOfTheirFieldTypes()
    {
        TableColumnInfo code = new VoucherEditController().GetTableColumns("E11A4862-66FD-40B3-9554-DC60066E85CC") // the blank archive
            .Cast<TableColumnInfo>().Single(c => c.Name == "Code");
        // Code is offered as a text box column (文本框) whose field type is String.
        Assert.Equal("文本框", code.ColumnTypeEnu.Name);
        Assert.Equal("String", code.FieldTypeEnu.Code);
    }

    [Fact]
    public void PrivilegeTreeHoldsAMenusRightsThatTheListShows()
    {
        var tree = (MenuTreeDTO)ReportCardTests.Post(new PrivilegeTreeEditController(), "New", new { NodeValue = "root" }).Data;
        tree.Code = "PT" + run;
        tree.Name = "权限树" + run;
        tree.Title = "权限树";
        ReportCardTests.Post(new PrivilegeTreeEditController(), "Save", new { dto = tree });

        // The relation card is opened under the tree just saved, by its ID.
        var dto = (MenuTreeRelationDTO)ReportCardTests.Post(new PrivilegeEditController(), "New", new { NodeValue = tree.ID }).Data;
        dto.MenuCode = "PM" + run;
        dto.FunctionAuthDTOs.Add(new Ufida.T.EAP.Privilege.DTO.FunctionAuthDTO { Name = "Save", Title = "保存", MenuCode = dto.MenuCode });
        // NodeValue ties the saved relation to that tree.
        ReportCardTests.Post(new PrivilegeEditController(), "Save", new { dto, NodeValue = tree.ID });

        var back = (MenuTreeRelationDTO)ReportCardTests.Post(new PrivilegeEditController(), "Load", new { ID = dto.ID }).Data;
        // Both sides are compared as strings, so the check does not depend on the types that hold
        // the two ids.
        Assert.Equal(tree.ID.ToString(), back.TreeID.ToString());
        Assert.Equal("保存", back.FunctionAuthDTOs.Single().Title);
    }

    [Fact]
    public void LookupCardSavesTheLookupOfAColumnSetAndRefusesAnUnknownOne()
    {
        // The column set is created through the service, so the lookup card can name it.
        var columns = (IColumnSetSolutionService)ServiceFactory.getService(typeof(IColumnSetSolutionService));
        ColumnSetSolutionDTO solution = columns.GetInstance(null);
        solution.Name = "RefCols" + run;
        solution.Title = "参照列" + run;
        columns.Create(solution);

        var dto = (RefSetDTO)ReportCardTests.Post(new ReferEditController(), "New", new { NodeValue = "root" }).Data;
        dto.DataSourceKey = "refIde" + run;
        dto.DataSourceName = "参照" + run;
        // The lookup refers to the column set by name only; Load then shows the id it resolved to.
        dto.SolutionName = solution.Name;
        ReportCardTests.Post(new ReferEditController(), "Save", new { dto });
        Assert.Equal(solution.ID.ToString(), ((RefSetDTO)ReportCardTests.Post(new ReferEditController(), "Load", new { ID = dto.ID }).Data).SolutionID.ToString());

        // With the ID cleared and a name that matches no column set, the save has to fail.
        dto.ID = null;
        dto.SolutionName = "NoSuch" + run;
        Assert.ThrowsAny<Exception>(() => ReportCardTests.Post(new ReferEditController(), "Save", new { dto }));
    }

    [Fact]
    public void ViewModuleKeepsItsParametersAndAViewSetItsItems()
    {
        var module = (ViewModuleDTO)ReportCardTests.Post(new ViewModuleEditController(), "New", new { NodeValue = "root" }).Data;
        module.Code = "VM" + run;
        module.Name = "视图" + run;
        module.ViewParameterDTOs.Add(new ViewParameterDTO { Code = "templateName", Name = "templateName",
            ParameterCode = new Ufida.T.EAP.Domains.EnumItem { Id = "2459037C-69CC-40EA-8C36-91D3CCA74E78" } });
        ReportCardTests.Post(new ViewModuleEditController(), "Save", new { dto = module });
        Assert.Equal("templateName", ((ViewModuleDTO)ReportCardTests.Post(new ViewModuleEditController(), "Load", new { ID = module.ID }).Data).ViewParameterDTOs.Single().Name);

        var view = (ViewSetDTO)ReportCardTests.Post(new ViewSetEditController(), "New", new { NodeValue = "root" }).Data;
        view.Title = "视图集" + run;
        // The view set points at the module just saved.
        view.IDViewModule = module.ID.ToString();
        view.ViewSetItemDTOs.Add(new ViewSetItemDTO { Name = "templateName", ParameterValue = "IdeVch" + run,
            ParameterCode = new Ufida.T.EAP.Domains.EnumItem { Id = "2459037C-69CC-40EA-8C36-91D3CCA74E78" } });
        ReportCardTests.Post(new ViewSetEditController(), "Save", new { dto = view });
        var back = (ViewSetDTO)ReportCardTests.Post(new ViewSetEditController(), "Load", new { ID = view.ID }).Data;
        // Only the parameter's Id was posted, yet the loaded item's ParameterCode carries the Name
        // checked here.
        Assert.Equal("templateName", back.ViewSetItemDTOs.Single().ParameterCode.Name);
    }

    /// <summary>A toolbar of the view type (the enumeration item's id and code) saved on the toolbar card opened from the menu's node.</summary>
    private static BusOperationMainDTO Toolbar(MenuInfoDTO menu, string viewTypeId, string viewTypeCode, string button)
    {
        // Opens the toolbar card from the menu's node by MenuID, and Save is given the same
        // MenuID.
        var dto = (BusOperationMainDTO)ReportCardTests.Post(new BusOperationEditController(), "New", new { MenuID = menu.ID }).Data;
        dto.Code = menu.Code;
        dto.ViewType = new Ufida.T.EAP.Domains.EnumItem { Id = viewTypeId, Code = viewTypeCode };
        // One button, whose name and code are both the given text.
        dto.BusOperationDTOs.Add(new BusOperationDTO { Name = button, Code = button });
        ReportCardTests.Post(new BusOperationEditController(), "Save", new { dto, MenuID = menu.ID });
        return dto;
    }

    private static MenuInfoDTO LeafMenu(string code)
    {
        // A new menu under the root, saved through the menu card.
        var menu = (MenuInfoDTO)ReportCardTests.Post(new MenuEditController(), "New", new { NodeValue = "root" }).Data;
        menu.Code = code;
        menu.Name = "工具栏菜单";
        ReportCardTests.Post(new MenuEditController(), "Save", new { dto = menu });
        return menu;
    }

    [Fact]
    public void ToolbarCardSavesANewMenusCardAndListToolbarsAndRefusesASecondOfOneViewType()
    {
        MenuInfoDTO menu = LeafMenu("TB" + run);
        BusOperationMainDTO card = Toolbar(menu, "10CBC494-559A-4C38-97E9-CC8523FB906A", "1", "Save");
        // A second view type on the same menu is accepted.
        Toolbar(menu, "E9E4A568-D220-4860-819F-A467337C0EF2", "2", "Add");

        // Looks up a toolbar by menu code and view type code; for type 1 it finds the card saved
        // above.
        Assert.Equal(card.ID.ToString(), new BusOperationDetailEditController().GetIDBusoperationmain(menu.Code, "1"));
        Assert.NotEqual("", new BusOperationDetailEditController().GetIDBusoperationmain(menu.Code, "2"));
        // A second toolbar of view type 1 on the same menu is refused, and the message is on the
        // inner exception.
        Assert.Equal("所属菜单、视图类型必须唯一！", Assert.ThrowsAny<Exception>(() => Toolbar(menu, "10CBC494-559A-4C38-97E9-CC8523FB906A", "1", "Add")).InnerException.Message);
    }

    [Fact]
    public void DetailCardAddsAButtonToANewMenusCardToolbar()
    {
        MenuInfoDTO menu = LeafMenu("TD" + run);
        BusOperationMainDTO card = Toolbar(menu, "10CBC494-559A-4C38-97E9-CC8523FB906A", "1", "Save");
        // The detail card is identified by menu code, view type code and an empty action; Save is
        // given the same three values along with the dto.
        var query = new { menuCode = menu.Code, viewType = "1", action = "" };
        var dto = (BusOperationDTO)ReportCardTests.Post(new BusOperationDetailEditController(), "New", query).Data;
        dto.Name = "审核";
        dto.ShortCut = "F5";
        // The button is added to the type 1 toolbar made above, so afterwards the toolbar has Save
        // and 审核.
        ReportCardTests.Post(new BusOperationDetailEditController(), "Save", new { query.menuCode, query.viewType, query.action, dto });

        var mains = (IBusOperationMainService)ServiceFactory.getService(typeof(IBusOperationMainService));
        Assert.Equal(new[] { "Save", "审核" }, mains.FindListWithLevel("*", "id='" + card.ID + "'", 3).Cast<BusOperationMainDTO>().Single()
            .BusOperationDTOs.Select(b => b.Name).OrderBy(n => n).ToArray());
    }

    [Fact]
    public void ASystemViewSetIsNotDeletedWhileCustomerDevelopmentIsOn()
    {
        var view = (ViewSetDTO)ReportCardTests.Post(new ViewSetEditController(), "New", new { NodeValue = "root" }).Data;
        view.Title = "系统视图" + run;
        ReportCardTests.Post(new ViewSetEditController(), "Save", new { dto = view }); // made while customer development is off: system data
        var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
        // Switches customer development on for the account; the other tests see it too, which is
        // why parallel runs are turned off.
        session.executeNonQuery("insert into sm_accinformation (sysid, name, value) values ('IDE', 'AllowCustomerDevelop', '1')");
        try
        {
            var loaded = ReportCardTests.Post(new ViewSetEditController(), "Load", new { ID = view.ID }).Data;
            // With customer development on, deleting a view set saved earlier as system data is
            // refused.
            Assert.Equal("系统数据，不允许删除", Assert.ThrowsAny<Exception>(() => ReportCardTests.Post(new ViewSetEditController(), "Delete", new { dto = loaded })).Message);
        }
        finally
        {
            // Deletes the setting by name alone whether or not the assert passed, turning customer
            // development off again.
            Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().executeNonQuery("delete from sm_accinformation where name = 'AllowCustomerDevelop'");
        }
        // The view set can still be loaded, so the refused Delete removed nothing.
        Assert.NotNull(ReportCardTests.Post(new ViewSetEditController(), "Load", new { ID = view.ID }).Data);
    }
}
