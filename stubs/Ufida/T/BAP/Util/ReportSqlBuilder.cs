// Stand-in for the platform's report join-map helper (Ufida.T.BAP.Util.ReportSqlBuilder): one entry of a report's alias -> table map.
// An entry keeps the keys that the reports read: RealTable, RelationShip (the join), RelationTable (the parents), RelationCondition, IsMainTable.
using System.Collections.Generic;

namespace Ufida.T.BAP.Util
{
    public static class ReportSqlBuilder
    {
        public const string TableKey = "RealTable";
        public const string JoinKey = "RelationShip";
        public const string ParentKey = "RelationTable";
        public const string OnKey = "RelationCondition";
        public const string RootKey = "IsMainTable";

        public static Dictionary<string, string> GetLeftTableMapping(string table, string join, string parents, string on)
        {
            return GetLeftTableMapping(table, join, parents, on, "false");
        }

        /// <summary>table: a table name or "(subquery)"; join: " from" for the root, else the join keyword;
        /// parents: the aliases (comma separated) the join condition needs; isRoot: "true" for the root.</summary>
        public static Dictionary<string, string> GetLeftTableMapping(string table, string join, string parents, string on, string isRoot)
        {
            return new Dictionary<string, string>
            {
                { TableKey, table ?? string.Empty },
                { JoinKey, join == null ? string.Empty : join.Trim() },
                { ParentKey, parents ?? string.Empty },
                { OnKey, on ?? string.Empty },
                { RootKey, isRoot ?? "false" }
            };
        }

        /// <summary>A drill-down to one node of a class tree: " and column in (...)" of the node and the nodes under it,
        /// from the tree's parent table (rows id, idparent).</summary>
        public static string GetLevelSql(string levelKey, string parentTable, string column)
        {
            if (string.IsNullOrEmpty(levelKey))
                return string.Empty;
            string key = "'" + levelKey.Replace("'", "''") + "'";
            return " and (" + column + "=" + key + " or " + column + " in (select id from " + parentTable + " where idparent=" + key + "))";
        }
    }
}
