// Stand-in for the form-report formula engine interface (Ufida.T.EAP.FormReport.Interface.IReportFormulaEngine): splits a cell formula into its function calls.
using System.Collections.Generic;

namespace Ufida.T.EAP.FormReport.Interface
{
    public interface IReportFormulaEngine
    {
        List<Dictionary<string, string[]>> AnalyseFormula(string formula);
        /// <summary>The value of an arithmetic expression (functions already replaced by their values).</summary>
        string CalculateFormula(string formula);
        /// <summary>Computes a sheet of the template for the keywords; formulaValues: each function call's value.</summary>
        string CalculateReport(System.Guid templateId, List<Ufida.T.EAP.FormReport.DTO.ReportKeyWordsDataDTO> keyWords, int sheet, ref Dictionary<string, string> formulaValues);
    }
}
