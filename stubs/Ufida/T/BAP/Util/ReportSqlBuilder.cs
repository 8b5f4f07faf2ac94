// Stand-in for the platform's report join-map helper (Ufida.T.BAP.Util.ReportSqlBuilder): one entry of a report's alias -> table map.
using System.Collections.Generic;

namespace Ufida.T.BAP.Util
{
    public static class ReportSqlBuilder
    {
        public const string TableKey = "Table";
        public const string JoinKey = "Join";
        public const string ParentKey = "Parent";
        public const string OnKey = "On";
        public const string RootKey = "IsRoot";

        /// <summary>table: a table name or "(subquery)"; join: " from" for the root, else the join keyword;
        /// parents: the aliases (comma separated) the join condition needs; isRoot: "true" for the root.</summary>
        public static Dictionary<string, string> GetLeftTableMapping(string table, string join, string parents, string on, string isRoot)
        {
            return new Dictionary<string, string>
            {
                { TableKey, table == null ? string.Empty : table.Trim() },
                { JoinKey, join == null ? string.Empty : join.Trim() },
                { ParentKey, parents ?? string.Empty },
                { OnKey, on ?? string.Empty },
                { RootKey, isRoot ?? "false" }
            };
        }
    }
}
