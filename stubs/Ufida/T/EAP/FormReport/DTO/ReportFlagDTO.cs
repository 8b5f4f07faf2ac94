// Stand-in for the form-report enum Ufida.T.EAP.FormReport.DTO.ReportFlagDTO (the members the parts name).
namespace Ufida.T.EAP.FormReport.DTO
{
    public enum ReportFlagDTO
    {
        Custom,
        Report,
        ReportTemplate,
        ReportModel,
        Combine,
        WorkList,
        FlagFreeReport
    }
}
