// Stand-in for the form-report client extension DTO (Ufida.T.EAP.FormReport.DTO.Report_ClientExtendDTO): where an extension's script is hooked in.
namespace Ufida.T.EAP.FormReport.DTO
{
    public class Report_ClientExtendDTO
    {
        public enum ReportExtendType
        {
            ExtendControlList,
            告警服务在报表页面装载完成之后执行,
            公式帮助,
            联查专用
        }
    }
}
