/*
 * Builds new functions on the wizard's card in process through ReportCardTests.Post, then checks
 * what each Save produced through services from ServiceFactory: menus, the entity dictionary,
 * voucher layouts, view sets, toolbars, edit tables and column sets. NewFunction fills the card's
 * shared fields, and each test then sets the archive kind through idbaseinfotype or the voucher
 * kind through idvouchertype. Copy tests save an original first and pass its voucher layout's ID
 * as idcopyoriginal, so the original must be saved before the copy. The deletion test undoes one
 * Save by loading the delete card for the menu code and posting it back to DeleteMD.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.IDE.Interface;
using Ufida.T.IDE.LANVAVIA;
using Xunit;

// The designer's "new function" wizard (089 CreateNewEditController over 088's ProcessBP), posted as its page posts it, from
// the designer's own menu (IDE20) and the templates the wizard copies (db/ide.sql).
public class WizardTests
{
    /// <summary>
    /// Eight hex characters of a new GUID, used as the suffix of every code and entity name made
    /// here.
    /// </summary>
    private static readonly string run = Guid.NewGuid().ToString("N").Substring(0, 8);
    private const string Blank = "C21D32AB-283F-4D01-813E-0DAD60F37ECF"; // the blank original the wizard builds from

    /// <summary>The menu-type items (db/ide.sql): archive, voucher.</summary>
    private static readonly Dictionary<string, string> menuTypes = new Dictionary<string, string>
        { { "1", "01654e9d-e169-4172-96f6-d8516e245084" }, { "2", "MenuType2" } };

    /// <summary>
    /// Starts from the New action's blank card under the root node and fills in the code, name and
    /// shared dynamic fields. The name is the code prefixed with 功能, which the copy test matches.
    /// menuType is a key of menuTypes ("1" or "2"), and any other key throws here. The blank
    /// original set here is overridden by the tests that copy.
    /// </summary>
    private static MenuInfoDTO NewFunction(string code, string menuType, string entity)
    {
        var dto = (MenuInfoDTO)ReportCardTests.Post(new CreateNewEditController(), "New", new { NodeValue = "root" }).Data;
        dto.Code = code;
        dto.Name = "功能" + code;
        dto.SetDynamicFieldValue("idmenutype", menuTypes[menuType]);
        dto.SetDynamicFieldValue("entitycode", entity);
        dto.SetDynamicFieldValue("idcopyoriginal", Blank);
        return dto;
    }

    [Fact]
    public void NewArchiveMakesItsMenuEntityTableAndViewsAndNeedsAnEntityCode()
    {
        MenuInfoDTO dto = NewFunction("A" + run, "1", "");
        // An empty entity code is refused with this message; the same card saves once the code is
        // filled in.
        Assert.Equal("实体编码不能为空", Assert.ThrowsAny<Exception>(() => ReportCardTests.Post(new CreateNewEditController(), "Save", new { dto })).Message);
        dto.SetDynamicFieldValue("entitycode", "IdeWizArch" + run);
        dto.SetDynamicFieldValue("idbaseinfotype", "ArchType1");
        ReportCardTests.Post(new CreateNewEditController(), "Save", new { dto });

        var menus = (IIDEMenuService)ServiceFactory.getService(typeof(IIDEMenuService));
        // Single requires exactly one menu with that code, so Save added only one.
        Assert.Single(menus.FindList("", "code='A" + run + "'"));
        // The entity is registered under its entity code followed by DTO.
        var entity = ((Ufida.T.EAP.Interface.IDTODictService)ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IDTODictService))).getDtoByName("IdeWizArch" + run + "DTO");
        Assert.NotNull(entity);
        // The new layout must have exactly one Code label, and it must be visible.
        Assert.True(((Ufida.T.EAP.Interface.IVoucherService)ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IVoucherService)))
            .getVoucherInfo("A" + run).LabelControls.Single(l => l.Name == "Code").Visible);
    }

    [Fact]
    public void NewVoucherMakesItsEntityWithItsDetailAndTheVoucherLayout()
    {
        MenuInfoDTO dto = NewFunction("V" + run, "2", "IdeWizVch" + run);
        dto.SetDynamicFieldValue("idvouchertype", "VoucherType1");
        dto.Visibility = true; // the advanced options are shown: no message templates for this voucher
        dto.SetDynamicFieldValue("IsMessage", false);
        ReportCardTests.Post(new CreateNewEditController(), "Save", new { dto });

        var dict = (Ufida.T.EAP.Interface.IDTODictService)ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IDTODictService));
        // A voucher also gets a detail entity, named by its entity code with _b appended.
        Assert.NotNull(dict.getDtoByName("IdeWizVch" + run + "_b"));
        var vouchers = (IVoucherService)ServiceFactory.getService(typeof(IVoucherService));
        int count = 0;
        var voucher = vouchers.FindFirst(ref count, new Ufida.T.EAP.SystemObject.VoucherInfo(), "Name='V" + run + "'", 0);
        // The voucher layout is named by the menu code and bound to the header entity.
        Assert.Equal("IdeWizVch" + run + "DTO", voucher.DtoName);
    }

    [Fact]
    public void DeletingTheMetadataOfANewArchiveRemovesItsMenuViewSetsToolbarsAndEntity()
    {
        MenuInfoDTO dto = NewFunction("D" + run, "1", "IdeWizDel" + run);
        dto.SetDynamicFieldValue("idbaseinfotype", "ArchType1");
        ReportCardTests.Post(new CreateNewEditController(), "Save", new { dto });
        var views = (IViewSetService)ServiceFactory.getService(typeof(IViewSetService));
        var menus = (IIDEMenuService)ServiceFactory.getService(typeof(IIDEMenuService));
        var toolbars = (IBusOperationMainService)ServiceFactory.getService(typeof(IBusOperationMainService));
        // The menu ID is read before deletion because views and toolbars are found by idmenu, and
        // the menu is gone afterwards.
        string menuId = ((MenuInfoDTO)menus.FindList("", "code='D" + run + "'")[0]).ID.ToString();
        Assert.NotEmpty(views.FindList("", "idmenu='" + menuId + "'"));
        Assert.Equal(2, toolbars.FindList("", "idmenu='" + menuId + "'").Count); // the card's and the list's, from the templates

        // Load gives the delete card for the menu code, and the card is posted back unchanged, so
        // DeleteMD removes what Load chose.
        var choice = (CreateNewDTO)ReportCardTests.Post(new DeleteMetaDataEditController(), "Load", new { menuCode = "D" + run }).Data;
        ReportCardTests.Post(new DeleteMetaDataEditController(), "DeleteMD", new { dto = choice });

        Assert.Empty(menus.FindList("", "code='D" + run + "'"));
        Assert.Empty(views.FindList("", "idmenu='" + menuId + "'"));
        Assert.Empty(toolbars.FindList("", "idmenu='" + menuId + "'"));
        // The entity itself is also removed from the dictionary.
        Assert.Null(((Ufida.T.EAP.Interface.IDTODictService)ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IDTODictService))).getDtoByName("IdeWizDel" + run + "DTO"));
    }

    [Fact]
    public void NewTreeArchivesParentIsItsOwnEntityAndItsArchiveTypeIsReadBackFromItsLayout()
    {
        MenuInfoDTO dto = NewFunction("L" + run, "1", "IdeWizTree" + run);
        dto.SetDynamicFieldValue("idbaseinfotype", "ArchType2");
        ReportCardTests.Post(new CreateNewEditController(), "Save", new { dto });

        Ufida.T.EAP.Domains.DTOInfo tree = Dict.getDtoByName("IdeWizTree" + run + "DTO");
        // A tree archive's entity has a relation from itself to itself, which is its parent.
        Assert.Contains(Dict.getRelations(tree), r => r.IdFromDto == tree.Id && r.IdToDto == tree.Id);
        // The archive type is read back from the voucher layout's ID rather than from the menu.
        Assert.Equal("树形档案", new CreateNewEditController().GetArchtypeEnumItemByVoucherId(VoucherOf("L" + run).ID.ToString()).Name);
    }

    [Fact]
    public void NewLeftTreeArchiveMakesItsClassTreeWithAMenuOfItsOwnAndPointsAtIt()
    {
        LeftTreeArchive("T" + run, "IdeWizList" + run, "IdeWizClass" + run);

        // The list entity is registered with the DTO suffix, but the class tree entity is
        // registered under the class entity code exactly as given.
        Ufida.T.EAP.Domains.DTOInfo list = Dict.getDtoByName("IdeWizList" + run + "DTO"), tree = Dict.getDtoByName("IdeWizClass" + run);
        // The list entity points at the class tree, and the class tree points at itself.
        Assert.Contains(Dict.getRelations(list), r => r.IdFromDto == list.Id && r.IdToDto == tree.Id);
        Assert.Contains(Dict.getRelations(tree), r => r.IdFromDto == tree.Id && r.IdToDto == tree.Id);
        // The class tree gets its own voucher layout, named by the menu code with Class appended.
        Assert.Equal("IdeWizClass" + run, VoucherOf("T" + run + "Class").DtoName);
    }

    [Fact]
    public void NewFlatEditListArchiveMakesItsEditTableWithTheEntitysColumns()
    {
        MenuInfoDTO dto = NewFunction("E" + run, "1", "IdeWizFlat" + run);
        dto.SetDynamicFieldValue("idbaseinfotype", "ArchType4");
        ReportCardTests.Post(new CreateNewEditController(), "Save", new { dto });

        int count = 0;
        var table = ((IEditTableService)ServiceFactory.getService(typeof(IEditTableService)))
            .FindFirst(ref count, new Ufida.T.EAP.SystemObject.TongGrid.TableInfo(), "Name='E" + run + "'", 3);
        // A flat edit-list archive's edit table, named by the menu code, is bound to no voucher
        // and carries the entity's Code column.
        Assert.Null(table.VoucherID);
        Assert.Contains(table.Columns, c => c.FieldName == "Code");
    }

    [Fact]
    public void CopyingALeftTreeArchiveCopiesItsClassTreeWithIt()
    {
        LeftTreeArchive("TO" + run, "IdeWizLeftOrig" + run, "IdeWizLeftOrigClass" + run);
        LeftTreeArchive("TC" + run, "IdeWizLeftCopy" + run, "IdeWizLeftCopyClass" + run, VoucherOf("TO" + run).ID.ToString());
        // When copying, the copy's class tree entity is named after the copy's own entity rather
        // than the class entity code passed in: IdeWizLeftCopy, the suffix and DTOClass, not
        // IdeWizLeftCopyClass and the suffix.
        Assert.Equal("IdeWizLeftCopy" + run + "DTOClass", VoucherOf("TC" + run + "Class").DtoName);
    }

    /// <summary>A left-tree archive (archive kind 3) made on the wizard from the original given, its class tree from the blank original.</summary>
    private static void LeftTreeArchive(string code, string entity, string classEntity, string original = Blank)
    {
        // The main layout copies original (Blank unless given), while the class tree always comes
        // from Blank.
        MenuInfoDTO dto = NewFunction(code, "1", entity);
        dto.SetDynamicFieldValue("idbaseinfotype", "7A2BA4E7-3A20-4224-9225-9172B113C47A");
        dto.SetDynamicFieldValue("idcopyoriginal", original);
        dto.SetDynamicFieldValue("idlefttreecopyoriginal", Blank);
        dto.SetDynamicFieldValue("lefttreeentitycode", classEntity);
        ReportCardTests.Post(new CreateNewEditController(), "Save", new { dto });
    }

    /// <summary>
    /// The service is fetched from ServiceFactory again on each access.
    /// </summary>
    private static Ufida.T.EAP.Interface.IDTODictService Dict
    {
        get { return (Ufida.T.EAP.Interface.IDTODictService)ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IDTODictService)); }
    }

    /// <summary>The voucher layout of that name.</summary>
    private static Ufida.T.EAP.SystemObject.VoucherInfo VoucherOf(string name)
    {
        // The layout is looked up by name, which the wizard sets to the menu code; count is passed
        // by ref and not read afterwards.
        int count = 0;
        return ((IVoucherService)ServiceFactory.getService(typeof(IVoucherService)))
            .FindFirst(ref count, new Ufida.T.EAP.SystemObject.VoucherInfo(), "Name='" + name + "'", 0);
    }

    [Fact]
    public void CopyingAnArchiveMakesANewEntityWithTheOriginalsProperties()
    {
        MenuInfoDTO original = NewFunction("CO" + run, "1", "IdeWizOrig" + run);
        original.SetDynamicFieldValue("idbaseinfotype", "ArchType1");
        ReportCardTests.Post(new CreateNewEditController(), "Save", new { dto = original });
        var vouchers = (IVoucherService)ServiceFactory.getService(typeof(IVoucherService));
        int count = 0;
        var voucher = vouchers.FindFirst(ref count, new Ufida.T.EAP.SystemObject.VoucherInfo(), "Name='CO" + run + "'", 0);

        MenuInfoDTO copy = NewFunction("CC" + run, "1", "IdeWizCopy" + run);
        copy.SetDynamicFieldValue("idbaseinfotype", "ArchType1");
        copy.SetDynamicFieldValue("idcopyoriginal", voucher.ID.ToString());
        ReportCardTests.Post(new CreateNewEditController(), "Save", new { dto = copy });

        var wizard = new CreateNewEditController();
        // Each original offered for archives is a row whose first value is the voucher layout ID
        // and whose third is the menu name, so the saved original must appear among them.
        Assert.Contains(wizard.GetCopyOriginals("1"), o => (string)o.GetValue(0) == voucher.ID.ToString() && (string)o.GetValue(2) == "功能CO" + run);
        // The report name is built from the prefix, the original's entity code and the number: SA,
        // IdeWizOrig plus the suffix, and 1 give SA_IdeWizOrig, the suffix and 1Rpt.
        Assert.Equal("SA_IdeWizOrig" + run + "1Rpt", wizard.GetReportName(voucher.ID.ToString(), 1, "SA"));
        var dict = (Ufida.T.EAP.Interface.IDTODictService)ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IDTODictService));
        // The copy's entity has the same property names as the original's; both lists are sorted
        // so that order doesn't matter.
        Assert.Equal(dict.getDtoByName("IdeWizOrig" + run + "DTO").Properties.Select(p => p.Name).OrderBy(n => n),
            dict.getDtoByName("IdeWizCopy" + run + "DTO").Properties.Select(p => p.Name).OrderBy(n => n));
    }
    [Fact]
    public void APageOfNoKnownMenuTypeOffersNoCopyOriginals()
    {
        Assert.Empty(new CreateNewEditController().GetCopyOriginals("")); // the type GetMenuTypeCode gives a menu of any other page
    }

    [Fact]
    public void CopyingAnArchiveWhoseColumnLayoutWasDeletedMakesTheCopy()
    {
        MenuInfoDTO original = NewFunction("CN" + run, "1", "IdeWizNoCols" + run);
        original.SetDynamicFieldValue("idbaseinfotype", "ArchType1");
        ReportCardTests.Post(new CreateNewEditController(), "Save", new { dto = original });
        var columns = (IColumnSetSolutionService)ServiceFactory.getService(typeof(IColumnSetSolutionService));
        int count = 0;
        // The original's column layout, named by its entity code with DTO, is deleted before
        // copying, and the copy must still be made.
        columns.Delete(columns.FindFirst(ref count, new ColumnSetSolutionDTO(), "name='IdeWizNoCols" + run + "DTO'"));

        MenuInfoDTO copy = NewFunction("CM" + run, "1", "IdeWizNoColsCopy" + run);
        copy.SetDynamicFieldValue("idbaseinfotype", "ArchType1");
        copy.SetDynamicFieldValue("idcopyoriginal", VoucherOf("CN" + run).ID.ToString());
        ReportCardTests.Post(new CreateNewEditController(), "Save", new { dto = copy });

        Assert.NotNull(Dict.getDtoByName("IdeWizNoColsCopy" + run + "DTO"));
    }

    [Fact]
    public void CopyingAVoucherMakesItsSumGridSumTheCopysDetailGrid()
    {
        MenuInfoDTO original = NewFunction("VO" + run, "2", "IdeWizVchOrig" + run);
        original.SetDynamicFieldValue("idvouchertype", "VoucherType1");
        original.SetDynamicFieldValue("IsMessage", false);
        ReportCardTests.Post(new CreateNewEditController(), "Save", new { dto = original });
        var vouchers = (IVoucherService)ServiceFactory.getService(typeof(IVoucherService));
        int count = 0;
        var voucher = vouchers.FindFirst(ref count, new Ufida.T.EAP.SystemObject.VoucherInfo(), "Name='VO" + run + "'", 0);

        MenuInfoDTO copy = NewFunction("VC" + run, "2", "IdeWizVchCopy" + run);
        copy.SetDynamicFieldValue("idvouchertype", "VoucherType1");
        copy.SetDynamicFieldValue("IsMessage", false);
        copy.SetDynamicFieldValue("idcopyoriginal", voucher.ID.ToString());
        ReportCardTests.Post(new CreateNewEditController(), "Save", new { dto = copy });

        var tables = ((Ufida.T.EAP.Interface.IVoucherService)ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IVoucherService))).getVoucherInfo("VC" + run).Tables;
        // The copy's layout has a detail grid and one grid whose name ends in _Sum; Single fails
        // if there are more of either.
        Ufida.T.EAP.SystemObject.TableInfo sum = tables.Single(t => t.Name.EndsWith("_Sum"));
        // The sum grid's dynamic properties name the copy's own detail grid under the key SumFrom.
        Assert.Contains("<Key>SumFrom</Key><Value>" + tables.Single(t => t != sum).Name + "</Value>", sum.DynPropertyString);
    }
}
