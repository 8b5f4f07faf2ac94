// Stand-in for the form-report template Cell file DTO (Ufida.T.EAP.FormReport.DTO.ReportTemplateFormatDTO).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.FormReport.DTO
{
    [Serializable]
    public class ReportTemplateFormatDTO : Ufida.T.EAP.Domains.DTO
    {
        public string TemplateID { get; set; }
        public byte[] TemplateData { get; set; }
        public string UpdateID { get; set; }
    }
}
