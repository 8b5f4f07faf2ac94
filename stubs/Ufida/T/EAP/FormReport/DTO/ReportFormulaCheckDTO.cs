// Stand-in for the form-report check-formula DTO (Ufida.T.EAP.FormReport.DTO.ReportFormulaCheckDTO): a check of a template and the
// message shown when it fails.
using System;

namespace Ufida.T.EAP.FormReport.DTO
{
    [Serializable]
    public class ReportFormulaCheckDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Formulas { get; set; }
        public string ErrDescript { get; set; }
    }
}
