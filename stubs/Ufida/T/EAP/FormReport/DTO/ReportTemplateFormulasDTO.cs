// Stand-in for the form-report template sheet formulas DTO (Ufida.T.EAP.FormReport.DTO.ReportTemplateFormulasDTO).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.FormReport.DTO
{
    [Serializable]
    public class ReportTemplateFormulasDTO : Ufida.T.EAP.Domains.DTO
    {
        public string TemplateID { get; set; }
        public int Sheet { get; set; }
        public string SheetName { get; set; }
        public string FormulaText { get; set; }
        public string UpdateID { get; set; }
        /// <summary>Whether the formula is computed (Calc) or kept as it is.</summary>
        public FormulaState UpdateFlag { get; set; }

        public enum FormulaState
        {
            NoCalc,
            Calc
        }
    }
}
