namespace Ufida.T.IDE.BP
{
    using Ufida.T.BAP.BusinessApplication.Entity;
    using Ufida.T.EAP.Report.DTO;
    using Ufida.T.IDE.BE;

    /// <summary>
    /// 报表模板服务: the report templates, kept by ReportTemplateBE. Only what the other services here use of it.
    /// </summary>
    public class ReportTemplateBP : BusinessEntityBpBase<ReportTemplateBE, ReportTemplate>
    {
    }
}
