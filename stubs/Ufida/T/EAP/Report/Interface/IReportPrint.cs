// Stand-in for the report module's print service (Ufida.T.EAP.Report.Interface.IReportPrint), which 037 fetches and does not call.
namespace Ufida.T.EAP.Report.Interface
{
    public interface IReportPrint
    {
        Ufida.T.EAP.Report.DTO.ReportPrintTemplate GetReportTemplateInfo(string reportName);
    }
}
