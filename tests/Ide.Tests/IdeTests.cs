/*
 * Integration tests that call the metadata designer's services through ServiceFactory.getService
 * and check what the database then holds. Each test creates its own entity, menu, package, lookup
 * or view set, naming it with the per-run suffix run, then reads it back through the same or a
 * related service, or checks the table or catalog directly through DBSession. Entity builds the
 * two-property entity definition that most tests start from. No test deletes what it saves, so the
 * suffix is what keeps names unique across runs.
 */
using System;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.IDE.Interface;
using Xunit;

// The metadata IDE's services (059 interfaces, 088 BPs over 068 BEs), reached through ServiceFactory as 089's
// controllers reach them, on PostgreSQL (scripts/db.sh start).
public class IdeTests
{
    /// <summary>
    /// Eight hex characters of a new GUID, fixed once when the class is first used; adding it to
    /// every code and name stops saves in this run from clashing with rows left by earlier runs.
    /// </summary>
    private static readonly string run = Guid.NewGuid().ToString("N").Substring(0, 8);

    /// <summary>
    /// Returns an unsaved definition from the service's GetInstance, with an ID and a Code
    /// property. The table name is the entity name in lower case, and each caller either saves it
    /// with Create or passes it to a CreateByDtoInfo builder.
    /// </summary>
    private static DTOObjDTO Entity(IDTOObjService svc, string name)
    {
        DTOObjDTO dto = svc.GetInstance(null);
        dto.Name = name;
        dto.Title = "测试实体";
        dto.TableName = name.ToLowerInvariant();
        dto.DTOPropertyDTOs.Add(new DTOPropertyDTO { Name = "ID", Title = "ID", Type = "ID", FieldName = "id" });
        dto.DTOPropertyDTOs.Add(new DTOPropertyDTO { Name = "Code", Title = "编码", Type = "String", FieldName = "code", FieldLength = 50 });
        return dto;
    }

    [Fact]
    public void EntityDefinitionIsSavedWithItsPropertiesAndTable()
    {
        var svc = (IDTOObjService)ServiceFactory.getService(typeof(IDTOObjService));
        DTOObjDTO dto = Entity(svc, "IdeEntity" + run);
        svc.Create(dto);

        DTOObjDTO back = svc.FindById(dto.ID);
        Assert.Equal(dto.Name, back.Name);
        // Sorted before the comparison so the order in which the service returns properties does
        // not matter.
        Assert.Equal(new[] { "Code", "ID" }, back.DTOPropertyDTOs.Select(p => p.Name).OrderBy(n => n).ToArray());
        // Counts the rows of the table that Create made, expecting 0 for a table that exists but
        // is empty.
        Assert.Equal(0, DBSessionFactory.getDBSession().getCount(dto.TableName, null));
    }

    [Fact]
    public void EntityNameMustBeUnique()
    {
        var svc = (IDTOObjService)ServiceFactory.getService(typeof(IDTOObjService));
        svc.Create(Entity(svc, "IdeTwice" + run));
        DTOObjDTO again = Entity(svc, "IdeTwice" + run);
        // A separate table name means only the entity name repeats, so the BusinessException can
        // only come from that rule.
        again.TableName = "idetwice2" + run;
        Assert.Throws<BusinessException>(() => svc.Create(again));
    }

    [Fact]
    public void MenuUnderParentTakesGradeAndPath()
    {
        var svc = (IIDEMenuService)ServiceFactory.getService(typeof(IIDEMenuService));
        MenuInfoDTO parent = svc.GetInstance(null);
        parent.Code = "P" + run;
        parent.Name = "上级";
        svc.Create(parent);
        MenuInfoDTO child = svc.GetInstance(null);
        child.Code = "C" + run;
        child.Name = "下级";
        // The parent is referred to by its code, not by its ID.
        child.SupMenuID = parent.Code;
        svc.Create(child);

        var rows = svc.FindTableByParent("code,grade,inid", parent.Code).DataTable.Rows;
        Assert.Equal(child.Code, rows[0]["code"]);
        Assert.Equal(1, Convert.ToInt32(rows[0]["grade"]));
        // The path is '_' followed by the parent's code, '_', and the child's code; grade 1 puts
        // the child one level below the parent.
        Assert.Equal("_" + parent.Code + "_" + child.Code, rows[0]["inid"]);
        // Once it has a child, the parent is no longer a leaf.
        Assert.False(svc.FindById(parent.ID).EndGrade);
    }

    [Fact]
    public void ColumnSetSolutionIsBuiltFromEntity()
    {
        var svc = (IColumnSetSolutionService)ServiceFactory.getService(typeof(IColumnSetSolutionService));
        DTOObjDTO entity = Entity((IDTOObjService)ServiceFactory.getService(typeof(IDTOObjService)), "IdeList" + run);
        // These dynamic fields give the column set builder its menu type and the voucher name and
        // title to use.
        entity.SetDynamicFieldValue("menutype", "1");
        entity.SetDynamicFieldValue("vouchername", "IdeList" + run);
        entity.SetDynamicFieldValue("vouchertitle", "测试");
        svc.CreateByDtoInfo(entity);

        int count = 0;
        ColumnSetSolutionDTO back = svc.FindFirst(ref count, new ColumnSetSolutionDTO(), "name='IdeList" + run + "'");
        // The solution's title is the voucher title with 列表 appended.
        Assert.Equal("测试列表", back.Title);
        ColumnSetDTO id = back.ColumnSetDTOs.Single(c => c.Field == "ID"), code = back.ColumnSetDTOs.Single(c => c.Field == "Code");
        // The ID property becomes a system column that is hidden, and Code a shown column whose
        // caption is the property title.
        Assert.True(id.IsSystem && !id.Display);
        Assert.True(code.Display && code.Caption == "编码");
    }

    [Fact]
    public void PropertyAddedToEntityGetsItsColumn()
    {
        var svc = (IDTOObjService)ServiceFactory.getService(typeof(IDTOObjService));
        DTOObjDTO dto = Entity(svc, "IdeMore" + run);
        svc.Create(dto);
        // FieldName is not set, and DefineLevelEmu marks the property as custom.
        var property = new DTOPropertyDTO { Name = "Memo", Title = "备注", Type = "String", FieldLength = 100, IdDTO = dto.ID,
            DefineLevelEmu = new Ufida.T.EAP.Domains.EnumItem { Id = "custom" } };
        ((IDTOPropertyService)ServiceFactory.getService(typeof(IDTOPropertyService))).CreateDTOAndTableColumn(dto, property);

        Assert.Contains("Memo", svc.FindById(dto.ID).DTOPropertyDTOs.Select(p => p.Name));
        // The new column is named memo, the property name in lower case.
        Assert.Contains("memo", DBSessionFactory.getDBSession().TableFieldInfo(dto.TableName).Rows.Cast<System.Data.DataRow>().Select(r => (string)r["columnname"]));
    }

    [Fact]
    public void LengtheningAColumnKeepsItsCheckConstraint()
    {
        var svc = (IDTOObjService)ServiceFactory.getService(typeof(IDTOObjService));
        DTOObjDTO dto = Entity(svc, "IdeLonger" + run);
        svc.Create(dto);
        // Adds a check constraint directly in the database, outside the metadata, so the test can
        // check that altering the column does not drop it.
        DBSessionFactory.getDBSession().executeNonQuery("alter table " + dto.TableName + " add constraint " + dto.TableName + "_code check (code <> '')");
        dto = svc.FindById(dto.ID);
        DTOPropertyDTO code = dto.DTOPropertyDTOs.Single(p => p.Name == "Code");
        code.FieldLength = 80;
        code.DefineLevelEmu = new Ufida.T.EAP.Domains.EnumItem { Id = "custom" };
        ((IDTOPropertyService)ServiceFactory.getService(typeof(IDTOPropertyService))).UpdateDTOAndTableColumn(dto, code);

        // The column's length is now 80, up from the 50 that Entity gave it.
        Assert.Equal(80, Convert.ToInt32(DBSessionFactory.getDBSession().TableFieldInfo(dto.TableName).Rows.Cast<System.Data.DataRow>().Single(r => (string)r["columnname"] == "code")["length"]));
        // Exactly one constraint with that name still exists in the catalog after the change.
        Assert.Equal(1, DBSessionFactory.getDBSession().getCount("information_schema.check_constraints", "constraint_name='" + dto.TableName + "_code'"));
    }

    [Fact]
    public void QuerySchemeIsBuiltFromEntity()
    {
        DTOObjDTO entity = Entity((IDTOObjService)ServiceFactory.getService(typeof(IDTOObjService)), "IdeQuery" + run);
        entity.SetDynamicFieldValue("menutype", "1");
        // The menu code given here becomes the name of the query scheme checked below.
        entity.SetDynamicFieldValue("menucode", "Q" + run);
        var svc = (ISearchInfoService)ServiceFactory.getService(typeof(ISearchInfoService));
        svc.CreateByDtoInfo(entity);

        int count = 0;
        // The scheme has search type 1, an item carrying Code's title 编码, and at least one plan.
        SearchInfoAA back = svc.FindFirst(ref count, new SearchInfoAA(), "name='Q" + run + "'");
        Assert.Equal(1, back.SearchType);
        Assert.Contains("编码", back.SearchItemAAs.Select(i => i.FieldTitle));
        Assert.NotEmpty(back.SearchPlanInfoAAs);
    }

    [Fact]
    public void PackageHoldingAnEntityCannotBeDeleted()
    {
        var packages = (IDTOPackageService)ServiceFactory.getService(typeof(IDTOPackageService));
        DTOPackageDTO package = packages.GetInstance(null);
        package.Name = "IdePkg" + run;
        package.Title = "测试包" + run;
        package.Ns = "Ide.Test";
        packages.Create(package);
        var entities = (IDTOObjService)ServiceFactory.getService(typeof(IDTOObjService));
        DTOObjDTO entity = Entity(entities, "IdeInPkg" + run);
        entity.IDPackage = package.ID;
        entities.Create(entity);

        // The package lists the entity saved into it by IDPackage.
        Assert.Equal(entity.Name, packages.FindDTOTableByParent("id,name", package.ID.ToString()).DataTable.Rows[0]["name"]);
        // Deleting a package that still holds an entity is refused, with a message beginning
        // 已使用的记录.
        var refused = Assert.Throws<BusinessException>(() => packages.Delete(packages.FindById(package.ID)));
        Assert.StartsWith("已使用的记录", refused.Message);
    }

    [Fact]
    public void MenuMetadataIsExportedAsSqlInAZip()
    {
        var menus = (IIDEMenuService)ServiceFactory.getService(typeof(IIDEMenuService));
        MenuInfoDTO menu = menus.GetInstance(null);
        menu.Code = "X" + run;
        menu.Name = "导出";
        menus.Create(menu);
        var views = (IViewSetService)ServiceFactory.getService(typeof(IViewSetService));
        ViewSetDTO view = views.GetInstance(null);
        view.IDMenu = menu.ID;
        view.SubsystemCode = new Ufida.T.EAP.Domains.EnumItem { Id = "SubSystemIDE" }; // the designer's own subsystem (db/ide.sql)
        views.Create(view);

        var export = (IExportMetaDataService)ServiceFactory.getService(typeof(IExportMetaDataService));
        var choice = new CreateNewDTO();
        // Selects only menu metadata for export.
        choice.SetDynamicFieldValue("MenuMD", true);
        // Returns file name to SQL text; the menu file has to hold the menu code as an N''
        // literal.
        var files = export.ExportFullSql(menu.Code, choice);
        Assert.Contains("N'" + menu.Code + "'", files["Data_DPRD01_IDE_menu_NL.sql"]);
        string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ide" + run);
        // Writes the zip into the folder and returns its name within that folder, which the next
        // line joins to the folder path.
        string zip = export.OutputMetaDataZip(folder, menu, files);
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(folder, zip)));
        // Removes the temporary folder and everything in it.
        System.IO.Directory.Delete(folder, true);
    }

    [Fact]
    public void WizardMakesAnArchiveEntityFromTheTemplate()
    {
        var entities = (IDTOObjService)ServiceFactory.getService(typeof(IDTOObjService));
        // The menu type, the archive type and the template to copy are picked by these ids and
        // codes, and the entity is named by EntityCode.
        var pc = new ParamContext
        {
            MenuType = new Ufida.T.EAP.Domains.EnumItem { Id = "01654e9d-e169-4172-96f6-d8516e245084", Code = "1" },
            ArchType = new Ufida.T.EAP.Domains.EnumItem { Code = "1" },
            CopyOriginal = "C21D32AB-283F-4D01-813E-0DAD60F37ECF",
            EntityCode = "IdeArch" + run,
            ModuleCode = "st",
            Menudto = new MenuInfoDTO { Name = "档案" }
        };
        Assert.True(((IProcessService)ServiceFactory.getService(typeof(IProcessService))).CreateNewDtoAndTable(pc));

        int count = 0;
        DTOObjDTO made = entities.FindFirst(ref count, new DTOObjDTO(), "name='IdeArch" + run + "'");
        // The class name of the new entity is the templates namespace followed by the entity code.
        Assert.Equal("Ufida.T.Ide.Templates.IdeArch" + run, made.ClassName);
        // The copied entity has two properties, and its table is made and empty.
        Assert.Equal(2, made.DTOPropertyDTOs.Count);
        Assert.Equal(0, DBSessionFactory.getDBSession().getCount(made.TableName, null));
    }

    [Fact]
    public void LookupIsBuiltFromEntityWithItsOwnColumns()
    {
        DTOObjDTO entity = Entity((IDTOObjService)ServiceFactory.getService(typeof(IDTOObjService)), "IdeRef" + run);
        // Sets the lookup's data source code and title from these dynamic fields.
        entity.SetDynamicFieldValue("menucode", "ST" + run);
        entity.SetDynamicFieldValue("menutitle", "仓库");
        var svc = (IReferService)ServiceFactory.getService(typeof(IReferService));
        svc.CreateByDtoInfo(entity);

        int count = 0;
        RefSetDTO back = svc.FindFirst(ref count, new RefSetDTO(), "datasourcecode='ST" + run + "'");
        // The lookup's name is the menu title with 参照 appended.
        Assert.Equal("仓库参照", back.DataSourceName);
        // The card URL carries the subsystem ST and the menu code as mId.
        Assert.Equal("BAPView/BaseInfoCard.aspx?pId=baseInfoCardView&sysId=ST&mId=ST" + run, back.BaseArchiveUrl);
        var columns = (IColumnSetSolutionService)ServiceFactory.getService(typeof(IColumnSetSolutionService));
        // The lookup's column set solution is named Ref followed by the entity name.
        Assert.Equal("RefIdeRef" + run, columns.FindById(back.SolutionID).Name);
    }

    [Fact]
    public void CopyingALookupThatIsNotThereSavesNothingAndFails()
    {
        var svc = (IReferService)ServiceFactory.getService(typeof(IReferService));
        // Counts lookups with no data source key before and after the call, so any row the failed
        // copy leaves behind would change the count.
        int empty = DBSessionFactory.getDBSession().getCount("eap_refset", "datasourcekey is null");
        Assert.False(svc.Copy(new ParamContext { Dtoobjdto = new DTOObjDTO { Name = "IdeNoRef" + run, Title = "无参照" } }));
        // The count is unchanged, so the failed copy saved no row.
        Assert.Equal(empty, DBSessionFactory.getDBSession().getCount("eap_refset", "datasourcekey is null"));
    }

    [Fact]
    public void ToolbarsOfAnArchiveAreClonedFromTheTemplates()
    {
        var mains = (IBusOperationMainService)ServiceFactory.getService(typeof(IBusOperationMainService));
        var menus = (IIDEMenuService)ServiceFactory.getService(typeof(IIDEMenuService));
        MenuInfoDTO menu = menus.GetInstance(null);
        menu.Code = "B" + run;
        menu.Name = "工具栏";
        menus.Create(menu);
        DTOObjDTO entity = Entity((IDTOObjService)ServiceFactory.getService(typeof(IDTOObjService)), "IdeBar" + run);
        entity.SetDynamicFieldValue("menucode", menu.Code);
        entity.SetDynamicFieldValue("menutype", "1");
        mains.CreateByDtoInfo(entity);

        // Reads the menu's toolbars with their buttons, down to three levels.
        var made = mains.FindListWithLevel("*", "code='" + menu.Code + "'", 3).Cast<BusOperationMainDTO>().ToList();
        Assert.Equal(2, made.Count);
        // Two toolbars come from the templates, each holding one button whose SourceKey is the
        // entity name.
        Assert.All(made, m => Assert.Equal("IdeBar" + run, m.BusOperationDTOs.Single().SourceKey));
    }

    [Fact]
    public void ViewModulesAreListedByTheirPackage()
    {
        var svc = (IViewModuleService)ServiceFactory.getService(typeof(IViewModuleService));
        Assert.Contains("baseInfoList", svc.FindTableByParent("code", "").DataTable.Rows.Cast<System.Data.DataRow>().Select(r => (string)r["code"]));
        Assert.Equal(0, svc.FindTableByParent("code", "IdeTemplates").DataTable.Rows.Count); // the shipped modules are in no package
    }

    [Fact]
    public void ViewSetItemsAreListedByTheirViewSet()
    {
        var views = (IViewSetService)ServiceFactory.getService(typeof(IViewSetService));
        ViewSetDTO view = views.GetInstance(null);
        view.SubsystemCode = new Ufida.T.EAP.Domains.EnumItem { Id = "SubSystemIDE" };
        // The item points at the view set by the ID that GetInstance already gave it, before
        // Create is called.
        view.ViewSetItemDTOs.Add(new ViewSetItemDTO { ID = Ufida.T.EAP.Domains.ObjectID.NewObjectID().ToString(), Name = "IdeItem" + run, IDViewSet = view.ID,
            ParameterValue = "IdeList" + run, ParameterCode = new Ufida.T.EAP.Domains.EnumItem { Id = "9CB1E186-281E-4122-A215-C879A9A98D7C" } });
        views.Create(view);

        // Lists the items of the view set by its id, and exactly one is expected.
        var rows = ((IViewSetItemService)ServiceFactory.getService(typeof(IViewSetItemService))).FindTableByParent("name", view.ID.ToString()).DataTable.Rows;
        Assert.Equal("IdeItem" + run, (string)rows.Cast<System.Data.DataRow>().Single()["name"]);
    }
}
