// Stand-in for the form-report function extension DTO (Ufida.T.EAP.FormReport.DTO.ReportFormulaExtendDTO): a subsystem's use of another
// module's or report's function categories, a row of eap_reportformulaextend.
using System;

namespace Ufida.T.EAP.FormReport.DTO
{
    [Serializable]
    public class ReportFormulaExtendDTO : Ufida.T.EAP.Domains.DTO
    {
        public enum FormulaExtendType
        {
            Model = 0,
            Statement = 1,
            Module = 2,
            SpecificType = 3
        }

        public FormulaExtendType ExtendType { get; set; }
        public string PointId { get; set; }
    }
}
