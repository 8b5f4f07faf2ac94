// Stand-in for the platform's saved report solution (Ufida.T.EAP.ReportModel.ReportSolution): the columns, groupings and search plan of a report as a user saved it.
using System;
using System.Collections.Generic;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.EAP.ReportModel
{
    [Serializable]
    public class ReportSolution : Ufida.T.EAP.Domains.DTO
    {
        private List<ReportTableColumnInfo> columns = new List<ReportTableColumnInfo>();
        private List<GroupColumnInfo> groupColumnInfos = new List<GroupColumnInfo>();

        /// <summary>The solution's id (the DTO's ID, as text).</summary>
        public new string ID { get { return base.ID == null ? null : base.ID.ToString(); } set { base.ID = value; } }
        public new string Name { get { return base.Name; } set { base.Name = value; } }
        public string ReportName { get; set; }
        public string Userdefined { get; set; }
        /// <summary>The search whose plan filters the report (the report's name when the solution names none).</summary>
        public string SearchName { get; set; }
        public bool IsSum { get; set; }
        public bool IsGroupSum { get; set; }
        public bool IsUseUrl { get; set; }
        public SearchPlanInfo SearchPlanInfo { get; set; }

        /// <summary>The report's columns; a column's FieldName is the report field or an "Alias.Column" of its tables.</summary>
        public List<ReportTableColumnInfo> Columns
        {
            get { return columns; }
            set { columns = value ?? new List<ReportTableColumnInfo>(); }
        }

        public List<GroupColumnInfo> GroupColumnInfos
        {
            get { return groupColumnInfos; }
            set { groupColumnInfos = value ?? new List<GroupColumnInfo>(); }
        }
    }
}
