using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.IDE.LANVAVIA;
using Xunit;

// The designer's report cards (089 over 088/068), posted as the ajaxpro handler posts them, on the report metadata
// tables (eap_reporttemplate, eap_reportsolution, eap_reporttablecol, ...).
public class ReportCardTests
{
    private static readonly string run = Guid.NewGuid().ToString("N").Substring(0, 8);

    private static ResponseData Post(dynamic controller, string action, object data)
    {
        return controller.ExecuteAjaxActionInternal(action, JObject.FromObject(data).ToObject<Dictionary<string, object>>());
    }

    /// <summary>The enumerations a new report template takes its defaults from (report type, display style, negative format).</summary>
    internal static void ReportEnums()
    {
        foreach (var e in new[] { new[] { "ReportType", "1", "表格" }, new[] { "DisplaysStyles", "1", "表格式" }, new[] { "NegativeFormat", "4", "红字" } })
        {
            var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("name", e[0]);
            session.addParamenter("code", e[1]);
            session.addParamenter("title", e[2]);
            session.executeNonQuery("insert into eap_enum (id, name) select @name, @name where not exists (select 1 from eap_enum where name=@name);"
                + " insert into eap_enumitem (id, idenum, code, name) select @name || @code, @name, @code, @title where not exists (select 1 from eap_enumitem where id=@name || @code)");
        }
    }

    [Fact]
    public void SolutionCardSavesTheReportsColumnsAndLoadsThemBack()
    {
        ReportEnums();
        var template = new ReportTemplate { Name = "RptCard" + run, Title = "报表卡片" + run };
        new Ufida.T.IDE.BP.ReportTemplateBP().Create(template);

        var dto = (ReportSolution)Post(new ReportSolutionEditController(), "New", new { NodeValue = "root" }).Data;
        dto.Name = "RptCard" + run;
        dto.Ideap_reporttemplate = template.ID;
        dto.TableCols.Add(new ReportTableCol { FieldName = "Code", Title = "编码", Display = true, ShowIndex = 1 });
        dto.CarriedItemInfos.Add(new CarriedItemInfo { ReportName = dto.Name, ColumnName = "Code", DisplayName = "编码" });
        Post(new ReportSolutionEditController(), "Save", new { dto });

        var back = (ReportSolution)Post(new ReportSolutionEditController(), "Load", new { ID = dto.ID }).Data;
        Assert.Equal("报表卡片" + run, back.ReportTitle);
        Assert.Equal("编码", back.TableCols.Single().Title);
        Assert.Equal("Code", back.CarriedItemInfos.Single().ColumnName);
    }

    /// <summary>An enumeration item the wizard's pick-lists give (eap_enumitem), made once.</summary>
    internal static string EnumItem(string id, string enumName, string code)
    {
        var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
        session.addParamenter("id", id);
        session.addParamenter("idenum", enumName);
        session.addParamenter("code", code);
        session.executeNonQuery("insert into eap_enumitem (id, idenum, code, name) select @id, @idenum, @code, @code where not exists (select 1 from eap_enumitem where id=@id)");
        return id;
    }

    /// <summary>The designer's own menu that the wizard starts from (IDE20) and the toolbar templates it copies, made once.</summary>
    internal static void WizardRows()
    {
        var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
        session.executeNonQuery("insert into eap_menu (id, code, name, requesturl, inid, grade) select 'IDE20', 'IDE20', '新建功能', 'BAPView/ReportWithSimpleSearch.aspx', '_IDE_IDE20', 1"
            + " where not exists (select 1 from eap_menu where code='IDE20')");
        var mains = (Ufida.T.IDE.Interface.IBusOperationMainService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.IDE.Interface.IBusOperationMainService));
        foreach (string template in new[] { "reportview", "baseInfoCardView", "baseInfoListView", "voucherView", "voucherListView" })
        {
            if (mains.FindList("", "code='" + template + "'").Count > 0)
                continue;
            var main = mains.GetInstance(null);
            main.Code = template;
            main.ViewType = new Ufida.T.EAP.Domains.EnumItem { Id = template };
            main.BusOperationDTOs.Add(new Ufida.T.EAP.MetaInfo.BusOperationDTO { Name = "保存" });
            mains.Create(main);
        }
    }

    [Fact]
    public void WizardMakesAReportFromAQueryWithItsTemplateSolutionAndColumns()
    {
        ReportEnums();
        WizardRows();
        var dto = (Ufida.T.EAP.MetaInfo.MenuInfoDTO)Post(new CreateNewEditController(), "New", new { NodeValue = "root" }).Data;
        dto.Code = "R" + run;
        dto.Name = "向导报表" + run;
        dto.SetDynamicFieldValue("idmenutype", EnumItem("D4D0AEC8-0297-4C07-8DA4-6006071008DD", "MenuType", "3"));
        dto.SetDynamicFieldValue("idreporttype", EnumItem("IdeReportType1", "ReportType", "1"));
        dto.SetDynamicFieldValue("idrptcopyfromtype", EnumItem("IdeRptFromSql", "RptCopyFromType", "2"));
        dto.SetDynamicFieldValue("reportsql", "select code, name from aa_partner");
        dto.SetDynamicFieldValue("reportname", "IdeRpt" + run);
        Post(new CreateNewEditController(), "Save", new { dto });

        var template = (ReportTemplate)new Ufida.T.IDE.BP.ReportTemplateBP().FindList("*", "name='IdeRpt" + run + "'")[0];
        Assert.Equal("R" + run, template.MenuCode);
        var solution = new Ufida.T.IDE.BP.ReportSolutionBP().FindByNamePublicDefault("IdeRpt" + run);
        Assert.Equal(new[] { "code", "name" }, new Ufida.T.IDE.BP.ReportSolutionBP().FindById(solution.ID).TableCols.Select(c => c.FieldName).OrderBy(n => n).ToArray());
    }
}
