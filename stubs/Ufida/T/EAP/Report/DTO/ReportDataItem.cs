// Stand-in for the platform's report header/footer item (Ufida.T.EAP.Report.DTO.ReportDataItem): a name and the value shown with it.
using System;

namespace Ufida.T.EAP.Report.DTO
{
    [Serializable]
    public class ReportDataItem
    {
        public string ShowedName { get; set; }
        public string ShowedValue { get; set; }
    }
}
