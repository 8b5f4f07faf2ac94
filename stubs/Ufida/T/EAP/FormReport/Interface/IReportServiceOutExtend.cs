// Stand-in for the form-report hook through which subsystems rework a template's or report's sheets before they are shown
// (Ufida.T.EAP.FormReport.Interface.IReportServiceOutExtend).
using System.Collections.Generic;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.Interface
{
    public interface IReportServiceOutExtend
    {
        List<ReportTemplateModelDTO> ProcessTemplateModel(ReportSubSysDTO subSys, List<ReportTemplateModelDTO> models, ref bool isChanged);
        List<ReportDataDTO> ProcessReportModel(ReportSubSysDTO subSys, List<ReportDataDTO> data, ref bool isChanged);
    }
}
