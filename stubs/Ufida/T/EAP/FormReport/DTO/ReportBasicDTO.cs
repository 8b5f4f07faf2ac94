// Stand-in for the form-report report header DTO (Ufida.T.EAP.FormReport.DTO.ReportBasicDTO).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.FormReport.DTO
{
    [Serializable]
    public class ReportBasicDTO : Ufida.T.EAP.Domains.DTO
    {
        public string ReportID { get; set; }
        public string ReportName { get; set; }
        public string TemplateId { get; set; }
        public string TypeID { get; set; }
        public string SubSysId { get; set; }
        public ReportFlagDTO ReportFlag { get; set; }
        public DateTime CreateDate { get; set; }
        public string Createor { get; set; }
        public DateTime UpdateDate { get; set; }
        public string Updater { get; set; }
        public string UpdateID { get; set; }
        public string Memo { get; set; }
        public string ReportCode { get; set; }
    }
}
