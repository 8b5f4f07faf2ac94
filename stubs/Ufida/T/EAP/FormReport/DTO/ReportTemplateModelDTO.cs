// Stand-in for the form-report template sheet model DTO (Ufida.T.EAP.FormReport.DTO.ReportTemplateModelDTO).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.FormReport.DTO
{
    [Serializable]
    public class ReportTemplateModelDTO : Ufida.T.EAP.Domains.DTO
    {
        public string TemplateID { get; set; }
        public int Sheet { get; set; }
        public string SheetName { get; set; }
        public int Rows { get; set; }
        public int Cols { get; set; }
        public string TemplateStyle { get; set; }
        public string UpdateID { get; set; }
    }
}
