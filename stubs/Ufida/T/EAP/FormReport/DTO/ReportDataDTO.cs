// Stand-in for the form-report report sheet data DTO (Ufida.T.EAP.FormReport.DTO.ReportDataDTO).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.FormReport.DTO
{
    [Serializable]
    public class ReportDataDTO : Ufida.T.EAP.Domains.DTO
    {
        public string ReportID { get; set; }
        public string TemplateId { get; set; }
        public string ReportData { get; set; }
        public TemplateChangeFlagDTO TemplateChanged { get; set; }
        public int Rows { get; set; }
        public int Cols { get; set; }
        public string UpdateID { get; set; }
        public int Sheet { get; set; }
        public string SheetName { get; set; }
    }
}
