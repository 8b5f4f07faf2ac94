// Stand-in for the form-report function catalog service interface (Ufida.T.EAP.FormReport.Interface.IReportFormula).
using System;
using System.Collections.Generic;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.Interface
{
    public interface IReportFormula
    {
        /// <summary>The functions whose name or title holds the text.</summary>
        List<ReportFormulaDTO> GetFormulaByKey(string nameOrTitle);
        /// <summary>The functions of the category.</summary>
        List<ReportFormulaDTO> GetFormulaByTypeID(Guid typeId);
        List<ReportFormulaDTO> GetAllFormula();
        ReportFormulaDTO GetFormulaByID(Guid formulaId);
    }
}
