// Stand-in for the platform's report column (Ufida.T.EAP.ReportModel.ReportTableColumnInfo): how a report column is shown and summed.
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Report.Model;

namespace Ufida.T.EAP.ReportModel
{
    [Serializable]
    public class ReportTableColumnInfo : Ufida.T.EAP.Report.DTO.ReportTableCol
    {
        public string Linkurl { get; set; }
        public string LinkUrlIifExpression { get; set; }
        public List<Ufida.T.EAP.Report.Model.CustomExpress> CustomExpressList = new List<Ufida.T.EAP.Report.Model.CustomExpress>();
        public string CustomOutputValue { get; set; }
        public bool IsMutiLevelGroup { get; set; }
        public int MutiGroupLevel { get; set; }
        // FieldName, Title, CanDisplay, Display, Format, OutputValue, Style, DataType, TotalSum: from ReportTableCol.
        /// <summary>How the column sums (the column solution's own kind, not the saved column's 0/1 flag).</summary>
        public new AggregateType CanSum { get; set; }
        public List<ReportTableColumnInfo> Childs { get; set; } = new List<ReportTableColumnInfo>();
        public string id { get; set; }
        public string SelectFieldName { get; set; }
        public bool IsMain { get; set; }
        public ReportTableColumnInfo Parent { get; set; }
        public bool IsBundle { get; set; }

        /// <summary>A copy of the column and of its child columns.</summary>
        public ReportTableColumnInfo Clone()
        {
            ReportTableColumnInfo copy = (ReportTableColumnInfo)MemberwiseClone();
            if (Childs != null)
            {
                copy.Childs = new List<ReportTableColumnInfo>();
                foreach (ReportTableColumnInfo child in Childs)
                {
                    ReportTableColumnInfo childCopy = child.Clone();
                    childCopy.Parent = copy;
                    copy.Childs.Add(childCopy);
                }
            }
            return copy;
        }
    }
}
