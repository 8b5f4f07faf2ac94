// Stand-in implementation of IReportServiceOutExtend: no subsystem here reworks sheets, so the sheets come back as they are, unchanged.
using System.Collections.Generic;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.Interface
{
    public class ReportServiceOutExtendService : IReportServiceOutExtend
    {
        public List<ReportTemplateModelDTO> ProcessTemplateModel(ReportSubSysDTO subSys, List<ReportTemplateModelDTO> models, ref bool isChanged)
        {
            isChanged = false;
            return models;
        }

        public List<ReportDataDTO> ProcessReportModel(ReportSubSysDTO subSys, List<ReportDataDTO> data, ref bool isChanged)
        {
            isChanged = false;
            return data;
        }
    }
}
