// Stand-in for the form-report function catalog DTO (Ufida.T.EAP.FormReport.DTO.ReportFormulaDTO): one report function (QC, QM, FS ...) as the user sees it, a row of eap_reportformula.
using System;

namespace Ufida.T.EAP.FormReport.DTO
{
    [Serializable]
    public class ReportFormulaDTO : Ufida.T.EAP.Domains.DTO
    {
        public string FormulaId { get; set; }
        public string TypeID { get; set; }
        public string FormulaCode { get; set; }
        public string FormulaName { get; set; }
        public string FormulaTitle { get; set; }
        public string FormulaFormat { get; set; }
        public string FormulaDescription { get; set; }
        public string FormulaHelp { get; set; }
        public string Example { get; set; }
        public bool IsHasReference { get; set; }
        public string ReferenceUrl { get; set; }
        public int ShowIndex { get; set; }
        /// <summary>The page a value of the function drills through to.</summary>
        public string LinkUrl { get; set; }
    }
}
