// Stand-in for the form-report service of a report's computed formula values (Ufida.T.EAP.FormReport.Interface.IReportFormulaValue).
using System;

namespace Ufida.T.EAP.FormReport.Interface
{
    public interface IReportFormulaValue
    {
        bool DelReportFormulaValueByReportId(Guid reportId);
        bool UpdateReportFormulaValue(string reportId, string templateId, string formulaValueXml, int sheet);
    }
}
