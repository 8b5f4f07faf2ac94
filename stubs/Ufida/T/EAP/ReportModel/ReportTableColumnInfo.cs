// Stand-in for the platform's report column (Ufida.T.EAP.ReportModel.ReportTableColumnInfo): how a report column is shown and summed.
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Report.Model;

namespace Ufida.T.EAP.ReportModel
{
    [Serializable]
    public class ReportTableColumnInfo
    {
        public string FieldName { get; set; }
        public string Title { get; set; }
        public bool CanDisplay { get; set; }
        public bool Display { get; set; }
        public string Format { get; set; }
        public string OutputValue { get; set; }
        public string Style { get; set; }
        public int DataType { get; set; }
        public AggregateType CanSum { get; set; }
        public bool TotalSum { get; set; }
        public List<ReportTableColumnInfo> Childs { get; set; }
    }
}
