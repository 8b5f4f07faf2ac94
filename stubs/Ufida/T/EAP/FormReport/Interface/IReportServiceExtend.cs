// Stand-in for the form-report service extension registry (Ufida.T.EAP.FormReport.Interface.IReportServiceExtend).
using System.Collections.Generic;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.Interface
{
    public interface IReportServiceExtend
    {
        List<ReportServiceExtendDTO> GetByReportServiceExtendType(int extendType);
    }
}
