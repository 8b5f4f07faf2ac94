// Stand-in for the form-report keyword value DTO (Ufida.T.EAP.FormReport.DTO.ReportKeyWordsDataDTO): one keyword (keyyear, keymonth, ...) of a report and its value.
using System;

namespace Ufida.T.EAP.FormReport.DTO
{
    [Serializable]
    public class ReportKeyWordsDataDTO : Ufida.T.EAP.Domains.DTO
    {
        public string KeyName { get; set; }
        public string KeyValue { get; set; }
        public ReportKeyWordsDataTypeDTO KeyDataType { get; set; }
        public int SortId { get; set; }
    }
}
