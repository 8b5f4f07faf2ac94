/*
 * Runs the designer's report cards in process: Post calls a controller's ExecuteAjaxActionInternal
 * with the arguments rebuilt from JSON. Results are read back through the BP classes, the
 * controllers' Load action or direct SQL on the DB session. The tests cover a report solution with
 * its columns and carried items, a wizard report built from a SQL query over partners, its menu
 * URL, a carried filter item added and removed, template checks with deletion by menu code, and
 * the column and group-item cards. Every name carries the run suffix. WizardReportCard leaves the
 * report name unset, so each test either sets it or checks the refusal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.IDE.LANVAVIA;
using Xunit;

// The designer's report cards and the wizard's report (089 over 088/068), posted as the ajaxpro handler posts them, on the
// report metadata tables (eap_reporttemplate, eap_reportsolution, eap_reporttablecol, ...) and the designer's own metadata
// (db/ide.sql: its menu IDE20, the enumerations, the toolbar templates).
public class ReportCardTests
{
    /// <summary>
    /// Eight hex characters of a new GUID, used as the suffix of every name and code made here.
    /// </summary>
    private static readonly string run = Guid.NewGuid().ToString("N").Substring(0, 8);

    /// <summary>The card's action as the ajaxpro handler runs it: the arguments from the posted JSON.</summary>
    internal static ResponseData Post(dynamic controller, string action, object data)
    {
        // Dynamic dispatch lets any controller that has this method be passed in, and WizardTests
        // reuses it. JObject.FromObject followed by ToObject to a dictionary gives one entry per
        // top-level member, with nested objects such as dto arriving as JSON objects, as the page
        // would post them. The controller therefore works on a serialized copy, and nothing it
        // changes reaches the caller's dto.
        return controller.ExecuteAjaxActionInternal(action, JObject.FromObject(data).ToObject<Dictionary<string, object>>());
    }

    [Fact]
    public void SolutionCardSavesTheReportsColumnsAndLoadsThemBackAndRefusesTheNameTwice()
    {
        var template = new ReportTemplate { Name = "RptCard" + run, Title = "报表卡片" + run };
        // The template is created first because the solution points at its ID; Load later reports
        // the template's Title as the solution's ReportTitle.
        new Ufida.T.IDE.BP.ReportTemplateBP().Create(template);

        var dto = (ReportSolution)Post(new ReportSolutionEditController(), "New", new { NodeValue = "root" }).Data;
        dto.Name = "RptCard" + run;
        dto.Ideap_reporttemplate = template.ID;
        dto.TableCols.Add(new ReportTableCol { FieldName = "Code", Title = "编码", Display = true, ShowIndex = 1 });
        dto.CarriedItemInfos.Add(new CarriedItemInfo { ReportName = dto.Name, ColumnName = "Code", DisplayName = "编码" });
        // Post serializes dto, so the Load below relies on the ID that the New action already put
        // on the card.
        Post(new ReportSolutionEditController(), "Save", new { dto });

        var back = (ReportSolution)Post(new ReportSolutionEditController(), "Load", new { ID = dto.ID }).Data;
        Assert.Equal("报表卡片" + run, back.ReportTitle);
        Assert.Equal("编码", back.TableCols.Single().Title);
        Assert.Equal("Code", back.CarriedItemInfos.Single().ColumnName);
        // With its ID cleared, the same card saved again is refused because its name is already
        // taken.
        dto.ID = null;
        Assert.Equal("报表名称已存在，请重新输入!", Assert.ThrowsAny<Exception>(() => Post(new ReportSolutionEditController(), "Save", new { dto })).Message);
    }

    /// <summary>The wizard's card of a new report menu over a query of the partners, filled in but for the report's name.</summary>
    private static Ufida.T.EAP.MetaInfo.MenuInfoDTO WizardReportCard(string code, string name)
    {
        var dto = (Ufida.T.EAP.MetaInfo.MenuInfoDTO)Post(new CreateNewEditController(), "New", new { NodeValue = "root" }).Data;
        dto.Code = code;
        dto.Name = name;
        // These are the dynamic fields the wizard reads on Save. The two columns selected in
        // reportsql, code and name, become the solution's columns, as the wizard test checks.
        dto.SetDynamicFieldValue("idmenutype", "D4D0AEC8-0297-4C07-8DA4-6006071008DD");
        dto.SetDynamicFieldValue("idreporttype", "ReportType1");
        dto.SetDynamicFieldValue("idrptcopyfromtype", "RptCopyFromType2");
        dto.SetDynamicFieldValue("reportsql", "select code, name from aa_partner");
        return dto;
    }

    [Fact]
    public void WizardMakesAReportFromAQueryWithItsTemplateSolutionAndColumnsAndNeedsItsName()
    {
        var dto = WizardReportCard("R" + run, "向导报表" + run);
        // The first Save has no reportname and is refused with the wizard's message; the same card
        // saves once that field is set.
        Assert.Equal("请设置报表名称", Assert.ThrowsAny<Exception>(() => Post(new CreateNewEditController(), "Save", new { dto })).Message);
        dto.SetDynamicFieldValue("reportname", "IdeRpt" + run);
        Post(new CreateNewEditController(), "Save", new { dto });

        // FindList takes a column list and a where clause, and indexing with 0 fails the test if
        // no template has that name. The template records the menu code it was made for.
        var template = (ReportTemplate)new Ufida.T.IDE.BP.ReportTemplateBP().FindList("*", "name='IdeRpt" + run + "'")[0];
        Assert.Equal("R" + run, template.MenuCode);
        var solution = new Ufida.T.IDE.BP.ReportSolutionBP().FindByNamePublicDefault("IdeRpt" + run);
        // The solution is found by name as the public default, then reloaded by ID to get its
        // columns. Sorting makes the check independent of column order.
        Assert.Equal(new[] { "code", "name" }, new Ufida.T.IDE.BP.ReportSolutionBP().FindById(solution.ID).TableCols.Select(c => c.FieldName).OrderBy(n => n).ToArray());
    }

    [Fact]
    public void ReportMenuOfTheGeneralCreateOpensItsReport()
    {
        var dto = WizardReportCard("RU" + run, "报表菜单" + run);
        dto.SetDynamicFieldValue("reportname", "IdeRptUrl" + run);
        // CreateNewOperate is built straight from the unsaved card with the system and menu IDs to
        // read the URL the new menu would get. The report name ends up as the ReportName query
        // value, for example IdeRptUrl followed by the suffix.
        Assert.Equal("BAPView/ReportWithSimpleSearch.aspx?ReportName=IdeRptUrl" + run, new CreateNewOperate(dto, "IDE", "IDE20").PersistMenuDto.RequestUrl);
    }

    [Fact]
    public void SearchItemCardCarriesAWizardReportsFilterItemAndTakesItOffAgain()
    {
        var dto = WizardReportCard("C" + run, "携带报表" + run);
        dto.SetDynamicFieldValue("reportname", "IdeCarry" + run);
        Post(new CreateNewEditController(), "Save", new { dto });

        // A last argument of false adds the column as a carried filter item, stored in
        // eap_reportcarrieditem with its display name. The later call with true removes it,
        // leaving no row for the report.
        new SearchItemEditController().SetIsReportFilterItem("IdeCarry" + run, "code", "编码", false);
        var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
        string id = (string)session.findValue("select id from eap_reportcarrieditem where reportname='IdeCarry" + run + "' and columnname='code'");
        Assert.Equal("编码", new Ufida.T.IDE.BP.CarriedItemInfoBP().FindById(id).DisplayName);

        new SearchItemEditController().SetIsReportFilterItem("IdeCarry" + run, "code", "编码", true);
        Assert.Equal(0, session.getCount("eap_reportcarrieditem", "reportname='IdeCarry" + run + "'"));
    }

    [Fact]
    public void TemplateCardRefusesATitleThatIsTheNameOrANameTakenAndDeletingTheReportsMenuRemovesItsMetadata()
    {
        var dto = (ReportTemplate)Post(new ReportTemplateEditController(), "New", new { NodeValue = "root" }).Data;
        dto.Name = "RptSame" + run;
        dto.Title = "RptSame" + run;
        // A title equal to the name is refused before any check for duplicate names.
        var refused = Assert.ThrowsAny<Exception>(() => Post(new ReportTemplateEditController(), "Save", new { dto }));
        Assert.Equal("报表标题与名称不能相同！", refused.Message);
        dto.Title = "报表" + run;
        Post(new ReportTemplateEditController(), "Save", new { dto });
        // Clearing the ID makes the card count as another template of the same name, which is
        // refused with a different message.
        dto.ID = null;
        Assert.Equal("报表名称不能重复！", Assert.ThrowsAny<Exception>(() => Post(new ReportTemplateEditController(), "Save", new { dto })).Message);

        var wizard = (Ufida.T.EAP.MetaInfo.MenuInfoDTO)Post(new CreateNewEditController(), "New", new { NodeValue = "root" }).Data;
        wizard.Code = "RD" + run;
        wizard.Name = "删除报表" + run;
        wizard.SetDynamicFieldValue("idmenutype", "D4D0AEC8-0297-4C07-8DA4-6006071008DD");
        wizard.SetDynamicFieldValue("idreporttype", "ReportType1");
        wizard.SetDynamicFieldValue("idrptcopyfromtype", "RptCopyFromType2");
        wizard.SetDynamicFieldValue("reportsql", "select code from aa_partner");
        wizard.SetDynamicFieldValue("reportname", "IdeRptDel" + run);
        Post(new CreateNewEditController(), "Save", new { dto = wizard });

        // Deleting by menu code removes the template and the solution the wizard made for that
        // menu; the test expects 1 back for this single report.
        Assert.Equal(1, new DelReportMetaController().DelReportMetaByMenuCode("RD" + run));
        Assert.Empty(new Ufida.T.IDE.BP.ReportTemplateBP().FindList("*", "name='IdeRptDel" + run + "'"));
        Assert.Null(new Ufida.T.IDE.BP.ReportSolutionBP().FindByNamePublicDefault("IdeRptDel" + run));
    }

    [Fact]
    public void ColumnCardAddsAColumnNamedAsAShippedReportsToItsSolutionOnceAndAGroupItemIsCopiedToThePlansOfItsSearch()
    {
        var solution = (ReportSolution)Post(new ReportSolutionEditController(), "New", new { NodeValue = "root" }).Data;
        solution.Name = "RptCols" + run;
        Post(new ReportSolutionEditController(), "Save", new { dto = solution });
        var col = (ReportTableCol)Post(new ReportTableColEditController(), "New", new { NodeValue = "root" }).Data;
        col.FieldName = "SaleQuotation.code"; // a column of a shipped report (db/reports-sales.sql): unique in its own solution only
        col.Title = "金额";
        col.Ideap_reportsolution = solution.ID;
        Post(new ReportTableColEditController(), "Save", new { dto = col });
        // Loading the solution shows the saved column, so Save linked it through
        // Ideap_reportsolution.
        Assert.Equal("金额", ((ReportSolution)Post(new ReportSolutionEditController(), "Load", new { ID = solution.ID }).Data).TableCols.Single().Title);
        col.ID = null;
        // The same field name saved again within the same solution is refused.
        Assert.Equal("栏目名称已存在，请重新输入!", Assert.ThrowsAny<Exception>(() => Post(new ReportTableColEditController(), "Save", new { dto = col })).Message);

        var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
        session.addParamenter("p0", "RptCols" + run);
        session.addParamenter("p1", "P1" + run);
        session.addParamenter("p2", "P2" + run);
        // This adds two search plans, P1 and P2, on a search named after the solution. The group
        // item below is saved on P1 only.
        session.executeNonQuery("insert into eap_searchplaninfo_ext (id, searchname, planname) values (@p1, @p0, 'mine'), (@p2, @p0, 'public')");
        var group = (Ufida.T.EAP.QueryExt.DTO.GroupItemInfo)Post(new GroupItemInfoEditController(), "New", new { NodeValue = "root" }).Data;
        group.ColumnName = "Amount" + run;
        group.FieldName = "Amount" + run;
        group.PlanID = "P1" + run;
        Post(new GroupItemInfoEditController(), "Save", new { dto = group });
        // The group item saved on P1 is copied onto the other plan, P2, exactly once.
        Assert.Equal(1, Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().getCount("eap_searchplanitemgroupinfo_ext", "planid='P2" + run + "' and columnname='Amount" + run + "'"));

        // A solution that is not its report's public default one takes a column too.
        session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
        session.addParamenter("id", solution.ID.ToString());
        // With isdefault cleared directly in the table, the column card still saves. Because col
        // has no ID and a new field name, the solution ends with two columns.
        session.executeNonQuery("update eap_reportsolution set isdefault=0 where id=@id");
        col.FieldName = "SaleQuotation.name";
        col.Title = "名称";
        Post(new ReportTableColEditController(), "Save", new { dto = col });
        Assert.Equal(2, ((ReportSolution)Post(new ReportSolutionEditController(), "Load", new { ID = solution.ID }).Data).TableCols.Count);
    }
}
