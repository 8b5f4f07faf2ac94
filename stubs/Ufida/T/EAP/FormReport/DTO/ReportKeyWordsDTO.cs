// Stand-in for the form-report keyword definition (Ufida.T.EAP.FormReport.DTO.ReportKeyWordsDTO).
using System;

namespace Ufida.T.EAP.FormReport.DTO
{
    [Serializable]
    public class ReportKeyWordsDTO
    {
        public int ID { get; set; }
        public string KeyName { get; set; }
        public string KeyText { get; set; }
    }
}
