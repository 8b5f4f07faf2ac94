// Stand-in for the form-report function category service interface (Ufida.T.EAP.FormReport.Interface.IReportFormulaType).
using System;
using System.Collections.Generic;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.Interface
{
    public interface IReportFormulaType
    {
        List<ReportFormulaTypeDTO> GetFormulaTypeBySubSysID(ReportSubSysDTO subSys);
        List<ReportFormulaTypeDTO> GetFormulaTypeOnlyBySubSysID(ReportSubSysDTO subSys);
        ReportFormulaTypeDTO GetFormulaTypeByID(Guid typeId);
        List<ReportFormulaTypeDTO> GetAllFormulaType();
    }
}
