// Stand-in for the platform's report grouping column (Ufida.T.EAP.ReportModel.GroupColumnInfo).
using System;

namespace Ufida.T.EAP.ReportModel
{
    [Serializable]
    public class GroupColumnInfo
    {
        public System.Collections.Generic.IList<GroupSort> GroupSortBys { get; set; }
        public string FieldName { get; set; }
        public DateFieldGroupStyle DateFieldGrpStyle { get; set; }
        public string ColumnName { get; set; }
        /// <summary>Rows are summed per value of this column.</summary>
        public bool Gather { get; set; }
        public bool GroupSum { get; set; }
        public bool IsMutiLevelGroup { get; set; }
        public int MutiGroupLevel { get; set; }
        /// <summary>The column is spread out across the report (horizontal grouping).</summary>
        public bool IsColumnExpend { get; set; }
    }
}
