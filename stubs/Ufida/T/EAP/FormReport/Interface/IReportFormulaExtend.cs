// Stand-in for the form-report function extension service interface (Ufida.T.EAP.FormReport.Interface.IReportFormulaExtend).
using System.Collections.Generic;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.Interface
{
    public interface IReportFormulaExtend
    {
        List<ReportFormulaExtendDTO> GetFormulaExtendBySubSys(ReportSubSysDTO subSys);
    }
}
