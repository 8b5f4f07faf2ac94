// Stand-in for the form-report report Cell file DTO (Ufida.T.EAP.FormReport.DTO.ReportFormatDTO).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.FormReport.DTO
{
    [Serializable]
    public class ReportFormatDTO : Ufida.T.EAP.Domains.DTO
    {
        public string ReportID { get; set; }
        public byte[] FormatData { get; set; }
        public string UpdateID { get; set; }
    }
}
