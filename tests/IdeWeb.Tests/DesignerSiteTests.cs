/*
 * Drives a signed-in designer site end to end, each test through its own browser session. Pages
 * are fetched as text and checked for embedded JSON or markup. Controller actions are posted as
 * JSON through Call and Action, and Card and WizardVoucher build on them. Some results are then
 * checked straight in the database or on disk. Every test makes its own menus, vouchers, schemes
 * and reports whose codes end in run, so tests sharing one database don't see each other's rows,
 * though several still depend on rows that ship with it.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Site.Tests;
using Xunit;

/// <summary>
/// Ties the tests marked [Collection("site")] to one SiteFixture, which xUnit creates once for the
/// collection and shares; tests in one collection also run one after another rather than in
/// parallel.
/// </summary>
[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<SiteFixture>
{
}

// The designer from the started site, signed in: its pages (the BAPView list of a designer menu, the standard-DB page) and its
// controllers' ajax calls, as the pages' scripts post them through the ajaxpro handler.
[Collection("site")]
public class DesignerSiteTests
{
    /// <summary>
    /// Eight hex digits of a new Guid, static so it is computed once per test process and shared by
    /// every test here. It is appended to each code and name a test creates, so rows from earlier
    /// runs against the same database never match.
    /// </summary>
    private static readonly string run = Guid.NewGuid().ToString("N").Substring(0, 8);
    /// <summary>
    /// xUnit makes a new instance of the class for every test, so each test gets a fresh browser
    /// and its own sign-in.
    /// </summary>
    private readonly Browser browser = new Browser();

    public DesignerSiteTests()
    {
        // Every call below relies on this session; if sign-in fails, the assertion fails the test
        // before its body runs.
        Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
    }

    private JToken Call(string controller, string method, object args)
    {
        // Appends the controller's type name and assembly to the handler path and hands
        // browser.Text the path, the arguments serialised as a JSON object, and the method name.
        // The answer is parsed as JSON, so a page that answers with HTML throws here instead of
        // failing an assertion.
        return JToken.Parse(browser.Text("ajaxpro/Ufida.T.IDE.LANVAVIA." + controller + ",Ufida.T.IDE.LANVAVIA.ashx", JObject.FromObject(args).ToString(), method));
    }

    private JToken Action(string controller, string action, object data)
    {
        // All card and list actions go through the single ExecuteAjaxActionInternal method, with
        // the action name and its data. The answers carry the keys the tests read: Data, error and
        // Script.
        return Call(controller, "ExecuteAjaxActionInternal", new { action, data });
    }

    /// <summary>A card opened with its page's query string: New, the fields given, Save; the answer of the save.</summary>
    private JToken Card(string controller, string query, object fields)
    {
        // The query rides on the controller part of the path, so Call's own assembly suffix lands
        // after it. With query "A=1&B=2", the query becomes "A=1&B=2&x=" followed by that suffix.
        // The trailing "&x=" makes the suffix the value of x, so B still reads 2.
        JToken dto = Action(controller + ",Ufida.T.IDE.LANVAVIA.ashx?" + query + "&x=", "New", new { NodeValue = "root" })["Data"];
        ((JObject)dto).Merge(JObject.FromObject(fields));
        // The whole answer comes back rather than its Data, so callers can check error.
        return Action(controller + ",Ufida.T.IDE.LANVAVIA.ashx?" + query + "&x=", "Save", new { NodeValue = "root", dto });
    }

    /// <summary>A voucher the wizard makes from the original given (the blank one unless named): the answer of its save.</summary>
    private JToken WizardVoucher(string code, string original = "C21D32AB-283F-4D01-813E-0DAD60F37ECF")
    {
        // The wizard is run like the page does it: New for a blank dto, then the fields set, then
        // Save. Keys and values are matched by position, so each value sits at its key's index.
        // For example, the copy original is third in both arrays. The entity code becomes "Ide"
        // plus the code, which later tests expect in the entity names.
        JToken dto = Action("CreateNewEditController", "New", new { NodeValue = "root" })["Data"];
        dto["Code"] = code;
        dto["Name"] = "字段" + code;
        dto["DynamicPropertyKeys"] = new JArray("idmenutype", "entitycode", "idcopyoriginal", "idvouchertype", "IsMessage");
        dto["DynamicPropertyValues"] = new JArray("MenuType2", "Ide" + code, original, "VoucherType1", false);
        return Action("CreateNewEditController", "Save", new { dto });
    }

    [Fact]
    public void FieldAndGridColumnCardsAddToAWizardVoucherAndItsSumGrid()
    {
        // The voucher must exist first, because both cards below find it by SourceVoucherName.
        WizardVoucher("VF" + run);
        var text = new { Code = "TextBox", Name = "文本框" };

        // A field card on the voucher's TabFoot1 tab, checked through the Title the save answers
        // with.
        JToken field = Card("VoucherFieldEditController", "SourceVoucherName=VF" + run + "&SourceTabName=TabFoot1",
            new { Name = "Makerid", Title = "制单ID", FieldName = "Makerid", FieldTypeEnu = new { Code = "String", Name = "String" }, ControlTypeEnu = text });
        Assert.Equal("制单ID", (string)field["Data"]["Title"]);
        // A column on the FirstDetails grid whose dynamic properties set DefaultTotal to true.
        JToken column = Card("VoucherTableColumnEditController", "SourceVoucherName=VF" + run + "&SourceTableName=FirstDetails",
            new { Name = "Code", Title = "编码", FieldName = "Code", FieldTypeEnu = new { Code = "String", Name = "String" }, ColumnTypeEnu = text,
                DynPropertyString = "<DynProperty><Item><Key>DefaultTotal</Key><Value>true</Value></Item></DynProperty>" });
        Assert.Null(column["error"]);
        // Counts columns named Code in this voucher's FirstDetails_Sum table straight in the
        // database. One means saving the column also added it to the sum grid.
        Assert.Equal(1, Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().getCount("eap_vouchertablecolumn",
            "name='Code' and tableid in (select t.id from eap_vouchertable t join eap_voucher v on v.id=t.voucherid where v.name='VF" + run + "' and t.name='FirstDetails_Sum')"));

        // a column whose properties say nothing of a total is saved, and its sum grid is left as it is
        column = Card("VoucherTableColumnEditController", "SourceVoucherName=VF" + run + "&SourceTableName=FirstDetails",
            new { Name = "Memo", Title = "备注", FieldName = "Memo", FieldTypeEnu = new { Code = "String", Name = "String" }, ColumnTypeEnu = text,
                DynPropertyString = "<DynProperty></DynProperty>" });
        Assert.Null(column["error"]);
        // Zero means the Memo column, with empty properties, was not copied to the sum grid.
        Assert.Equal(0, Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().getCount("eap_vouchertablecolumn",
            "name='Memo' and tableid in (select t.id from eap_vouchertable t join eap_voucher v on v.id=t.voucherid where v.name='VF" + run + "' and t.name='FirstDetails_Sum')"));
    }

    [Fact]
    public void WizardCopiesAVoucherThatGainedAFieldAndAGridColumnOnTheirCards()
    {
        // Voucher VK gains a field and a detail column (DefaultTotal false) on their cards. The
        // wizard then copies it as VL.
        WizardVoucher("VK" + run);
        var text = new { Code = "TextBox", Name = "文本框" };
        Card("VoucherFieldEditController", "SourceVoucherName=VK" + run + "&SourceTabName=TabFoot1",
            new { Name = "Makerid", Title = "制单ID", FieldName = "Makerid", FieldTypeEnu = new { Code = "String", Name = "String" }, ControlTypeEnu = text });
        Card("VoucherTableColumnEditController", "SourceVoucherName=VK" + run + "&SourceTableName=FirstDetails",
            new { Name = "Code", Title = "编码", FieldName = "Code", FieldTypeEnu = new { Code = "String", Name = "String" }, ColumnTypeEnu = text,
                DynPropertyString = "<DynProperty><Item><Key>DefaultTotal</Key><Value>false</Value></Item></DynProperty>" });
        // The voucher service turns a voucher name into its record, whose ID the copy needs as its
        // original.
        var vouchers = (Ufida.T.EAP.Interface.IVoucherService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IVoucherService));

        // VK's ID is passed as idcopyoriginal in place of the default.
        Assert.Null(WizardVoucher("VL" + run, vouchers.getVoucherInfo("VK" + run).ID.ToString())["error"]);
        string card = browser.Text("BAPView/BaseInfoCard.aspx?sysId=IDE&mId=IDE03&pId=baseInfoCard&ID=" + vouchers.getVoucherInfo("VL" + run).ID);
        // The card page assigns its model to a script variable. The regex takes the JSON between
        // "var BAPView=" and ";</script>", and Data.Dto holds the copied voucher.
        JToken copy = JToken.Parse(System.Text.RegularExpressions.Regex.Match(card, "var BAPView=(.*);</script>").Groups[1].Value)["Data"]["Dto"];
        Assert.Contains(copy["LabelControls"], l => (string)l["FieldName"] == "Makerid");
        // Single takes the one table whose name does not end in _Sum, the detail grid, and fails
        // if there is not exactly one. The copy must hold the Code column added on VK's card.
        Assert.Contains(copy["Tables"].Single(t => !((string)t["Name"]).EndsWith("_Sum"))["Columns"], c => (string)c["FieldName"] == "Code");
        // The copy's query scheme names its items after the copy's entities, the column name with underscores.
        Assert.Equal(1, Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().getCount("eap_searchitem_ext", "fieldname='IdeVL" + run + "DetailDTO.IdeVL" + run
            + ".voucherdate' and columnname='IdeVL" + run + "DetailDTO_IdeVL" + run + "_voucherdate' and searchid in (select id from eap_searchinfo_ext where name='VL" + run + "')"));
    }

    [Fact]
    public void WizardsReportIsListedOnTheTemplatePageAndOpensOnTheReportPage()
    {
        // The wizard is run for a report, not a voucher. Its SQL unions one extra row, ('W'+run, a
        // fixed text), so the report page can be shown to have run it.
        JToken dto = Action("CreateNewEditController", "New", new { NodeValue = "root" })["Data"];
        dto["Code"] = "RS" + run;
        dto["Name"] = "站点报表" + run;
        dto["DynamicPropertyKeys"] = new JArray("idmenutype", "idreporttype", "idrptcopyfromtype", "reportsql", "reportname");
        dto["DynamicPropertyValues"] = new JArray("D4D0AEC8-0297-4C07-8DA4-6006071008DD", "ReportType1", "RptCopyFromType2",
            "select code, name from aa_partner union all select 'W" + run + "', '站点行'", "IdeSiteRpt" + run);
        // Save answers with the created menu's code.
        Assert.Equal("RS" + run, (string)Action("CreateNewEditController", "Save", new { dto })["Data"]["Code"]);

        // The menu's id is read from eap_menu by code. Searching the template list on that menu
        // must give exactly one row, named by reportname.
        string menu = (string)Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select id from eap_menu where code='RS" + run + "'");
        Assert.Equal("IdeSiteRpt" + run, (string)Action("ReportTemplateListController", "Search", new { NodeValue = menu })["Data"]["DataTable"].Single()["name"]);

        string list = browser.Text("BAPView/BaseInfoList.aspx?sysId=IDE&mId=IDE11&pId=baseInfoList");
        // The list page embeds its rows as JSON, so the name and title appear side by side as
        // serialised.
        Assert.Contains("\"name\":\"IdeSiteRpt" + run + "\",\"title\":\"站点报表" + run + "\"", list);
        // The marker code must sit in one table cell, with the union's second value in the next
        // cell. This shows the report page ran the report's SQL.
        Assert.Matches("W" + run + @"\s*</td>\s*<td[^>]*>\s*站点行", browser.Text("BAPView/ReportBasic.aspx?ReportName=IdeSiteRpt" + run));
    }

    [Fact]
    public void EntityCardPageShowsTheShippedLayoutOfTheEntityAndItsProperties()
    {
        // Opens the entity card on the IdeTemplates node and checks which client object the page
        // loads and the title it renders.
        string page = browser.Text("BAPView/BaseInfoCard.aspx?sysId=IDE&mId=IDE01&pId=baseInfoCard&NodeValue=IdeTemplates");
        Assert.Contains("\"ClientObject\":\"Ufida.T.IDE.Client.DTOObjEdit\"", page);
        Assert.Contains("<title>实体</title>", page); // the shipped layout, whose grid the card sets up
    }

    [Fact]
    public void QuerySchemeCardSavesTheItemsItIsGivenEachWithItsControlRow()
    {
        // The scheme is built by NewScheme and saved with one item. Its control row is not sent,
        // so it must be made on save.
        JToken dto = NewScheme("SI" + run);
        dto["SearchItemAAs"] = new JArray(JObject.FromObject(new { FieldName = "Code", FieldTitle = "编码", ControlType = "TextBox" }));
        string id = (string)Action("SearchInfoEditController", "Save", new { dto })["Data"]["ID"];

        JToken back = Action("SearchInfoEditController", "Load", new { ID = id })["Data"];
        Assert.Equal("编码", (string)back["SearchItemAAs"].Single()["FieldTitle"]);
        Assert.Equal("TextBox", (string)back["SearchItemCtrlInfoAAs"].Single()["ControlType"]);
        // Each control row points to its item through ItemId.
        Assert.Equal((string)back["SearchItemAAs"][0]["ID"], (string)back["SearchItemCtrlInfoAAs"][0]["ItemId"]);

        // an item added to the scheme as it stands gets its control row too
        ((JArray)back["SearchItemAAs"]).Add(JObject.FromObject(new { FieldName = "Qty", FieldTitle = "数量", ControlType = "NumTextBox" }));
        Action("SearchInfoEditController", "Save", new { dto = back });
        JToken again = Action("SearchInfoEditController", "Load", new { ID = id })["Data"];
        // The new item is found by field name and its control row by control type, and the two
        // must be linked.
        Assert.Equal((string)again["SearchItemAAs"].Single(i => (string)i["FieldName"] == "Qty")["ID"],
            (string)again["SearchItemCtrlInfoAAs"].Single(c => (string)c["ControlType"] == "NumTextBox")["ItemId"]);
    }

    [Fact]
    public void QueryItemCardTakesTheDefaultsOfItsControlTypesTemplate()
    {
        // The scheme is saved first, because the item card needs its id both as the tree node and
        // as SearchId.
        string scheme = (string)Action("SearchInfoEditController", "Save", new { dto = NewScheme("SQ" + run) })["Data"]["ID"];
        JToken item = Action("SearchItemEditController", "New", new { NodeValue = scheme })["Data"];
        item["FieldName"] = "Partner.ID";
        item["FieldTitle"] = "往来单位";
        item["ControlType"] = "MultiRefTextBox";
        item["SearchId"] = scheme;
        JToken saved = Action("SearchItemEditController", "Save", new { dto = item })["Data"];
        // Neither value was sent, so both come from the template for the MultiRefTextBox control
        // type.
        Assert.Equal("DropDownGrid", (string)saved["DropDownStyle"]);
        Assert.True((bool)saved["PropTitleCanChange"]);
        // Loading the scheme shows the item saved into it, as its only item.
        Assert.Equal("Partner.ID", (string)Action("SearchInfoEditController", "Load", new { ID = scheme })["Data"]["SearchItemAAs"].Single()["FieldName"]);
    }

    [Fact]
    public void QuerySchemeListPageShowsTheCategoryTreeAndTheSchemesOfACategory()
    {
        // The scheme is saved so the category clicked below holds at least this row.
        Action("SearchInfoEditController", "Save", new { dto = NewScheme("SL" + run) });
        string page = browser.Text("BAPView/BaseInfoList.aspx?sysId=IDE&mId=IDE06&pId=baseInfoList");
        Assert.Contains("\"Text\":\"单据\",\"Value\":\"2\",\"IsLeaf\":true", page);
        // Page size 1000 keeps the new scheme on the first page even among many others.
        JToken rows = Action("SearchInfoListController", "TreeNodeClick", new { NodeValue = "1", PageIndex = 1, PageSize = 1000 })["Data"]["DataTable"];
        Assert.Contains(rows, r => (string)r["name"] == "SL" + run);
    }

    [Fact]
    public void RightsListPageShowsThePrivilegeTreesAsBranches()
    {
        JToken tree = Action("PrivilegeTreeEditController", "New", new { NodeValue = "root" })["Data"];
        tree["Code"] = "RT" + run;
        // Name and Title get the same text, and the page tree shows the Title.
        tree["Name"] = tree["Title"] = "权限页" + run;
        Action("PrivilegeTreeEditController", "Save", new { dto = tree });
        string page = browser.Text("BAPView/BaseInfoList.aspx?sysId=IDE&mId=IDE10&pId=baseInfoList");
        // The id is read from the New answer, not from Save. The check relies on New having
        // already given the tree the ID it keeps.
        Assert.Contains("\"Text\":\"权限页" + run + "\",\"Value\":\"" + (string)tree["ID"] + "\",\"IsLeaf\":false", page);
    }

    /// <summary>A menu of the menu card under the parent given, and its id.</summary>
    private string Menu(string parent, string code)
    {
        // The parent is given by code ("root" or a menu code made here), and Save answers with the
        // new menu's ID.
        JToken dto = Action("MenuEditController", "New", new { NodeValue = parent })["Data"];
        dto["Code"] = dto["Name"] = code;
        return (string)Action("MenuEditController", "Save", new { NodeValue = parent, dto })["Data"]["ID"];
    }

    /// <summary>The rows of the list's page after a click on the node of its tree.</summary>
    private JToken Clicked(string list, string node, string isDTO = "false")
    {
        // isDTO is sent as the text "false" or "true". Page size 500 keeps the tested rows on page
        // one.
        return Action(list, "TreeNodeClick", new { NodeValue = node, isDTO, PageIndex = 1, PageSize = 500 })["Data"]["DataTable"];
    }

    [Fact]
    public void ToolbarListClickedOnAMenuListsTheToolbarsOfItAndItsChildren()
    {
        // A parent with two child menus. A toolbar on the first child must show when the parent is
        // clicked, while the second child lists nothing.
        Menu("root", "TP" + run);
        string child = Menu("TP" + run, "TP" + run + "01");
        Menu("TP" + run, "TP" + run + "02");
        JToken dto = Action("BusOperationEditController", "New", new { MenuID = child })["Data"];
        dto["Name"] = dto["Code"] = "TC" + run;
        // The view type is referred to only by its id.
        dto["ViewType"] = new JObject { ["Id"] = "10CBC494-559A-4C38-97E9-CC8523FB906A" };
        Action("BusOperationEditController", "Save", new { MenuID = child, dto });
        Assert.Equal(child, (string)Clicked("BusOperationListController", "TP" + run).Single()["idmenu"]);
        Assert.Empty(Clicked("BusOperationListController", "TP" + run + "02"));
    }

    [Fact]
    public void ViewSetListClickedOnAMenuListsTheViewSetsOfItAndItsChildren()
    {
        Menu("root", "VP" + run);
        string child = Menu("VP" + run, "VP" + run + "01");
        Menu("VP" + run, "VP" + run + "02");
        // The same menu shape as the toolbar test, but the view set names its menu in IDMenu
        // rather than through the query.
        JToken dto = Action("ViewSetEditController", "New", new { NodeValue = "root" })["Data"];
        dto["Title"] = "视图集" + run;
        dto["IDMenu"] = child;
        dto["IDViewModule"] = "302A7FFC-E8C5-4FAC-81DF-D4F2B102D75D";
        Action("ViewSetEditController", "Save", new { NodeValue = "root", dto });
        Assert.Equal("视图集" + run, (string)Clicked("ViewSetListController", "VP" + run).Single()["title"]);
        Assert.Empty(Clicked("ViewSetListController", "VP" + run + "02"));
    }

    [Fact]
    public void ReferenceListClickedOnAnEntityOrItsPackageListsTheWizardsReferenceAndATreeReferenceOfTheCard()
    {
        JToken dto = Action("CreateNewEditController", "New", new { NodeValue = "root" })["Data"];
        dto["Code"] = dto["Name"] = "RA" + run;
        dto["DynamicPropertyKeys"] = new JArray("idmenutype", "entitycode", "idcopyoriginal", "idbaseinfotype");
        // The wizard makes an archive entity IdeRef+run along with its reference RefRA+run, whose
        // rows are read back below.
        dto["DynamicPropertyValues"] = new JArray("01654e9d-e169-4172-96f6-d8516e245084", "IdeRef" + run, "C21D32AB-283F-4D01-813E-0DAD60F37ECF", "ArchType1");
        Action("CreateNewEditController", "Save", new { dto });
        string entity = (string)Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select id from eap_dto where name='IdeRef" + run + "DTO'");
        // The tree reference reuses the wizard reference's column solution, read by its datasource
        // key.
        string columns = (string)Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select solutionname from eap_refset where datasourcekey='RefRA" + run + "'");
        // a tree reference (display type 2) picked on the reference card: the entity is its tree
        Card("ReferEditController", "mId=IDE05", new { DataSourceKey = "RefRT" + run, SolutionName = columns, DisplayType = 2, CategoryTreeDTO = new { ID = entity } });
        // Clicking the entity with isDTO "true" must list exactly the two references. Sorting by
        // key makes the comparison independent of row order.
        Assert.Equal(new[] { "RefRA" + run, "RefRT" + run }, Clicked("ReferListController", entity, "true").Select(r => (string)r["datasourcekey"]).OrderBy(k => k));
        // The package holds other entities' references too, so only the presence of both is
        // checked.
        var inPackage = Clicked("ReferListController", "IdeTemplates").Select(r => (string)r["datasourcekey"]).ToList();
        Assert.Contains("RefRA" + run, inPackage);
        Assert.Contains("RefRT" + run, inPackage);
    }

    [Fact]
    public void ReportSolutionListClickedOnAMenuOrSearchedWithATemplateListsTheSolutionsOfItsReports()
    {
        // Each call runs the report wizard and returns the new menu's ID. The report is named
        // "IdeRS" plus the code, so "S1"+run gives "IdeRSS1"+run.
        Func<string, string> report = code =>
        {
            JToken dto = Action("CreateNewEditController", "New", new { NodeValue = "root" })["Data"];
            dto["Code"] = dto["Name"] = code;
            dto["DynamicPropertyKeys"] = new JArray("idmenutype", "idreporttype", "idrptcopyfromtype", "reportsql", "reportname");
            dto["DynamicPropertyValues"] = new JArray("D4D0AEC8-0297-4C07-8DA4-6006071008DD", "ReportType1", "RptCopyFromType2", "select code from aa_partner", "IdeRS" + code);
            return (string)Action("CreateNewEditController", "Save", new { dto })["Data"]["ID"];
        };
        string first = report("S1" + run), second = report("S2" + run);
        Assert.Equal("IdeRSS1" + run, (string)Clicked("ReportSolutionListController", first).Single()["name"]);
        Assert.Equal("IdeRSS2" + run, (string)Clicked("ReportSolutionListController", second).Single()["name"]);
        // The root node lists other reports as well. Counting only these two checks that both
        // appear beneath it.
        Assert.Equal(2, Clicked("ReportSolutionListController", "root").Count(r => new[] { "IdeRSS1" + run, "IdeRSS2" + run }.Contains((string)r["name"])));
        string template = (string)Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select id from eap_reporttemplate where name='IdeRSS1" + run + "'");
        // Searching with the template id of the first report must give that report's solution
        // alone.
        Assert.Equal("IdeRSS1" + run, (string)Action("ReportSolutionListController", "Search", new { NodeValue = template })["Data"]["DataTable"].Single()["name"]);
    }

    /// <summary>A new query scheme of the card, named and titled.</summary>
    internal JToken NewScheme(string name)
    {
        // Returns the dto unsaved, so callers can add items before the first Save.
        JToken dto = Action("SearchInfoEditController", "New", new { NodeValue = "root" })["Data"];
        dto["Name"] = dto["Code"] = name;
        dto["Title"] = "查询" + name;
        return dto;
    }

    [Fact]
    public void PackageTreeRefusesToDeleteAPackageThatHoldsAnEntity()
    {
        // GetDTOPackageById is called directly rather than through Action, so its answer is the
        // package itself, not wrapped in Data.
        JToken package = Call("DTOObjEditController", "GetDTOPackageById", new { id = "IdeTemplates" });
        Assert.Equal("Ufida.T.Ide.Templates", (string)package["Ns"]);
        // A level-1 delete of the package that holds the entities; the error's message must start
        // with the text this test expects.
        JToken refused = Action("ReportTemplateListController", "DeleteTreeNode", new { value = "IdeTemplates", level = 1 });
        Assert.StartsWith("已使用的记录", (string)refused["error"]["Message"]);
    }

    /// <summary>Posts the standard-DB page back as its form does: its hidden fields, the connection's and the fields given.</summary>
    private string StdDb(string page, string fields)
    {
        // Collects every hidden input, name then value as the page renders them, so the post
        // carries the page's state back. Values are HTML-decoded and then URL-encoded, so the body
        // holds their raw text.
        string hidden = string.Join("&", System.Text.RegularExpressions.Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
            .Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value + "=" + Uri.EscapeDataString(System.Net.WebUtility.HtmlDecode(m.Groups[2].Value))));
        // The connection fields come before the caller's fields, which name the button pressed
        // and, on the second post, the chosen database.
        return browser.Text("IDE/StdDB.aspx", hidden + "&txtserver=127.0.0.1&txtusername=postgres&txtpwd=&" + fields);
    }

    [Fact]
    public void DiffExportAgainstAStandardDbChosenOnItsPageHoldsWhatOnlyTheWorkingDbHas()
    {
        string repo = AppDomain.CurrentDomain.BaseDirectory;
        // Walks up from the test binaries until scripts/db.sh appears. TrimEnd makes
        // GetDirectoryName drop a whole folder: "/r/tests/bin/" gives "/r/tests". If no folder
        // above holds the script, the walk reaches the root, GetDirectoryName returns null, and
        // Path.Combine throws.
        while (!System.IO.File.Exists(System.IO.Path.Combine(repo, "scripts", "db.sh")))
            repo = System.IO.Path.GetDirectoryName(repo.TrimEnd('/'));
        var standard = new System.Diagnostics.ProcessStartInfo("bash", "scripts/db.sh start") { WorkingDirectory = repo, UseShellExecute = false };
        standard.EnvironmentVariables["UFIDAT_DB_NAME"] = "ufidat_std"; // the standard DB: only what ships
        // The script starts a second database under the given name. The test waits for it to
        // finish so the page below can list the database.
        using (var process = System.Diagnostics.Process.Start(standard))
            process.WaitForExit();
        // A new archive function that only the working database has; the diff must contain it.
        JToken dto = Action("CreateNewEditController", "New", new { NodeValue = "root" })["Data"];
        dto["Code"] = "SD" + run;
        dto["Name"] = "差异" + run;
        dto["DynamicPropertyKeys"] = new JArray("idmenutype", "entitycode", "idcopyoriginal", "idbaseinfotype");
        dto["DynamicPropertyValues"] = new JArray("01654e9d-e169-4172-96f6-d8516e245084", "IdeSD" + run, "C21D32AB-283F-4D01-813E-0DAD60F37ECF", "ArchType1");
        Action("CreateNewEditController", "Save", new { dto });

        string config = System.IO.Path.Combine(repo, "site/App/lanmeria/lanmeria.IDE/config/stddbconfig.xml");
        // The page rewrites this config file, so its bytes are kept and written back in finally,
        // even when an assertion fails.
        byte[] shipped = System.IO.File.ReadAllBytes(config);
        try
        {
            // The first post presses the connect button. The answer's page lists the server's
            // databases as options.
            string page = StdDb(browser.Text("IDE/StdDB.aspx"), "btnconn=x");
            Assert.Contains("<option value=\"ufidat_std\">", page);
            // The second post starts from the page just returned, so its hidden fields are
            // current, then picks the standard database and saves it.
            Assert.Contains("保存配置成功！", StdDb(page, "ddldb=ufidat_std&btnok=x"));

            JToken choice = Action("ExportMetaDataEditController", "New", new { menuCode = "SD" + run })["Data"];
            // New's choice has no kind ticked, so the export refuses it with a message instead of
            // producing a file.
            Assert.Equal("请选择要导出元数据项！", (string)Action("ExportMetaDataEditController", "ExportDiffMD", new { dto = choice, menuCode = "SD" + run })["error"]["Message"]);
            // The diff with menus and view sets must insert the new function's menu row and its
            // view set items.
            string diff = DiffExport(repo, "SD" + run, "MenuMD", "ViewSetMD");
            Assert.Matches(@"insert into eap_menu\([^)]*\)\s*values \([^)]*'SD" + run + "'", diff);
            Assert.Contains("insert into eap_viewsetitem(", diff);
            Assert.DoesNotContain("'IDE20'", diff);

            // a shipped function (upper-case ids in both databases) renamed on the menu card: its row is the update
            JToken menu = Action("MenuEditController", "Load", new { ID = "IDE02" })["Data"];
            menu["Name"] = "菜单" + run;
            Action("MenuEditController", "Save", new { dto = menu });
            // The diff for IDE02, the loaded and renamed menu, must carry the new name in an
            // insert row.
            Assert.Matches(@"insert into eap_menu\([^)]*\)\s*values \([^)]*'菜单" + run + "'", DiffExport(repo, "IDE02", "MenuMD"));
        }
        finally
        {
            System.IO.File.WriteAllBytes(config, shipped);
        }
    }

    /// <summary>The text of the diff export's zip of a function, for the metadata kinds given.</summary>
    private string DiffExport(string repo, string menuCode, params string[] kinds)
    {
        JToken choice = Action("ExportMetaDataEditController", "New", new { menuCode })["Data"];
        // Each kind becomes a key with the value true, one value for each key in the same order.
        choice["DynamicPropertyKeys"] = new JArray(kinds);
        choice["DynamicPropertyValues"] = new JArray(kinds.Select(k => (object)true));
        // The first Script entry names the zip between its first pair of single quotes. For
        // example, "f('a.zip')" split on quotes gives "a.zip" at index 1.
        string script = (string)Action("ExportMetaDataEditController", "ExportDiffMD", new { dto = choice, menuCode })["Script"][0];
        string zip = System.IO.Path.Combine(repo, "site/ListExportTemp", SiteFixture.IdA, script.Split('\'')[1]);
        // Each zip entry is read as GB2312 text and the entries are joined, so the asserts can
        // search one string.
        using (var file = new ICSharpCode.SharpZipLib.Zip.ZipFile(zip))
            return string.Concat(file.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>()
                .Select(e => new System.IO.StreamReader(file.GetInputStream(e), System.Text.Encoding.GetEncoding("GB2312")).ReadToEnd()));
    }

    [Fact]
    public void EntityCodeIsGeneratedIntoThePackagesProject()
    {
        // A temp folder with a minimal project that already compiles one file, so the generator
        // has a project file to add its files to.
        string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "idecode" + run);
        System.IO.Directory.CreateDirectory(folder);
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "Demo.csproj"),
            "<Project xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\"><ItemGroup><Compile Include=\"Other.cs\" /></ItemGroup></Project>");
        var packages = (Ufida.T.IDE.Interface.IDTOPackageService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.IDE.Interface.IDTOPackageService));
        Ufida.T.EAP.MetaInfo.DTOPackageDTO package = packages.GetInstance(null);
        package.Name = "CodePkg" + run;
        package.Title = "代码包" + run;
        package.Ns = "Ide.Generated";
        package.Vsproj = folder.Replace('/', '\\') + "\\Demo.csproj"; // a Windows path, as the designer keeps it
        // Create must run before the entity is made, because the entity takes the package's ID.
        packages.Create(package);
        var entities = (Ufida.T.IDE.Interface.IDTOObjService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.IDE.Interface.IDTOObjService));
        Ufida.T.EAP.MetaInfo.DTOObjDTO entity = entities.GetInstance(null);
        entity.Name = "CodeEntity" + run;
        entity.Title = "代码实体";
        entity.TableName = "codeentity" + run;
        entity.IDPackage = package.ID;
        // An ID property and an Int property. The generated properties file must declare Qty as
        // int and contain no "object ID".
        entity.DTOPropertyDTOs.Add(new Ufida.T.EAP.MetaInfo.DTOPropertyDTO { Name = "ID", Title = "ID", Type = "ID", FieldName = "id" });
        entity.DTOPropertyDTOs.Add(new Ufida.T.EAP.MetaInfo.DTOPropertyDTO { Name = "Qty", Title = "数量", Type = "Int", FieldName = "qty" });
        entities.Create(entity);

        // inID is the entity's id followed by "|". The answer must end with the temp folder's name
        // and a backslash.
        Assert.EndsWith("idecode" + run + "\\", (string)Call("DTOObjEditController", "createCodebyDTOObj", new { inID = entity.ID + "|" }));

        // The properties file is read as GB2312, the same encoding the export test uses for its
        // zip entries.
        string properties = System.IO.File.ReadAllText(System.IO.Path.Combine(folder, entity.Name + ".Propties.cs"), System.Text.Encoding.GetEncoding("GB2312"));
        Assert.Contains("public int Qty", properties);
        Assert.DoesNotContain("object ID", properties);
        Assert.Contains("namespace Ide.Generated", System.IO.File.ReadAllText(System.IO.Path.Combine(folder, entity.Name + ".cs")));
        // The properties file must be added to the project as dependent on the entity's main file.
        Assert.Contains("<DependentUpon>" + entity.Name + ".cs</DependentUpon>", System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "Demo.csproj")));
        // Deleted only when every assertion above has passed.
        System.IO.Directory.Delete(folder, true);
    }

    [Fact]
    public void AReportsFilterItemTakesItsDefaultsFromTheDesignersPlugInWhenItIsUpdated()
    {
        JToken dto = Action("ReportSolutionEditController", "New", new { NodeValue = "root" })["Data"];
        dto["Name"] = "RptFilter" + run;
        // The filter item is created with ItemType 5.
        dto["ReportFilterItemDTOs"] = new JArray(JObject.FromObject(new { FieldName = "Code", DisplayName = "编码", ItemType = 5 }));
        string id = (string)Action("ReportSolutionEditController", "Save", new { dto })["Data"]["ID"];

        dto = Action("ReportSolutionEditController", "Load", new { ID = id })["Data"];
        dto["ReportFilterItemDTOs"][0]["DisplayName"] = "单据编码";
        // Marked Modified so the save treats the item as an update of the saved row rather than a
        // new one.
        dto["ReportFilterItemDTOs"][0]["Status"] = JToken.FromObject(Ufida.T.EAP.Domains.DTOStatus.Modified);
        JToken saved = Action("ReportSolutionEditController", "Save", new { dto })["Data"];

        // ItemType is not the 5 it was saved with but 1, taken from the plug-in's defaults on
        // update, while the edited DisplayName is kept.
        Assert.Equal(1, (int)saved["ReportFilterItemDTOs"][0]["ItemType"]);
        Assert.Equal("单据编码", (string)saved["ReportFilterItemDTOs"][0]["DisplayName"]);
    }
}
