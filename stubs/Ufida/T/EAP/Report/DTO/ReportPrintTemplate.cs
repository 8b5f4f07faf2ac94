// Stand-in for the report module's print template description (Ufida.T.EAP.Report.DTO.ReportPrintTemplate): the report's printable
// items and columns.
using System.Collections.Generic;

namespace Ufida.T.EAP.Report.DTO
{
    public class ReportPrintTemplate
    {
        public IList<ReportPrintDataItem> ReportItem { get; set; } = new List<ReportPrintDataItem>();
        public IList<ReportColumnPrint> ReportCol { get; set; } = new List<ReportColumnPrint>();
    }

    public class ReportPrintDataItem
    {
        public string Name { get; set; }
        public string ShowedName { get; set; }
        public string Title { get; set; }
    }

    public class ReportColumnPrint
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public bool CanDisplay { get; set; }
        public string DataType { get; set; }
        public ReportColumnPrint Parent { get; set; }
        public IList<ReportColumnPrint> Children { get; set; } = new List<ReportColumnPrint>();
    }
}
