// Stand-in for the form-report function catalog service interface (Ufida.T.EAP.FormReport.Interface.IReportFormula).
using System;
using System.Collections.Generic;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.Interface
{
    public interface IReportFormula
    {
        List<ReportFormulaDTO> GetAllFormula();
        ReportFormulaDTO GetFormulaByID(Guid formulaId);
    }
}
