// Stand-in for the form-report formula engine interface (Ufida.T.EAP.FormReport.Interface.IReportFormulaEngine): splits a cell formula into its function calls.
using System.Collections.Generic;

namespace Ufida.T.EAP.FormReport.Interface
{
    public interface IReportFormulaEngine
    {
        List<Dictionary<string, string[]>> AnalyseFormula(string formula);
    }
}
