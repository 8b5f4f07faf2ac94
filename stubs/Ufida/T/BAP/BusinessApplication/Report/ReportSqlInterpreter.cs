// Stand-in for the platform's report SQL interpreter (the work behind ReportSqlInterpreterFactory<T>): builds the select list
// from the report columns (a column is a report field with an expression in SpecialFields or its SelectFieldName, or an
// "Alias.Column"; an account
// report selects from the work table its report staged, by the columns' names), the WHERE
// clause from the search plan ("Alias.Column" items with a value or a range, but those whose search item keeps them out of the SQL), and the joins those pieces and the
// report's own expressions (SpecialFields) need from the report's join map, each written " <join>  <table> as <alias> on <condition>"
// after those of the aliases it hangs from, and an inner join whose condition filters rows (more than key equalities).
// An account report (over the work table its report staged) sums a summed column by its name there. A map that marks no root takes the root and the joins it lacks from
// the report's metadata (eap_reportrelationentity: the main entity, and each relation entity joined to its RelationEntity by its
// JoinType and JoinWhere; a DTO's table is that of eap_dto). The solution's sort is no part of the pieces (the reports order their
// work tables by the context's SortColumnDict: an order by in the pieces would sit in the union members and grouped subqueries they
// build). Row rights: the stand-in's users have no row restriction, so the permission clause is empty.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.QueryExt.DTO;
using Builder = Ufida.T.BAP.Util.ReportSqlBuilder;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    public static class ReportSqlInterpreter
    {
        public static ReportSqlResult Interpret(ReportSqlContext context, bool summed)
        {
            AddMetadataJoins(context);
            var select = new List<string>();
            var groupBy = new List<string>();
            var names = new HashSet<string>();
            foreach (ReportTableColumnInfo column in context.ColumnsInfoList)
            {
                string field = column.FieldName;
                if (string.IsNullOrEmpty(field) || context.NoShowFields.Contains(field))
                    continue;
                string expression;
                string name = field.Substring(field.LastIndexOf('.') + 1);
                bool account = context is AccountReportSqlContext;
                // an account report sums the work table's column of that name
                if (account && summed && column.CanSum == AggregateType.Sum || !context.SpecialFields.TryGetValue(field, out expression))
                    expression = account ? name : string.IsNullOrEmpty(column.SelectFieldName) ? field : column.SelectFieldName;
                if (!names.Add(name.ToLowerInvariant()))
                    name = field.Replace('.', '_');
                if (summed && column.CanSum == AggregateType.Sum)
                    select.Add("sum( " + expression + " ) as " + name);
                else
                {
                    select.Add(expression + " as " + name);
                    if (summed && !Regex.IsMatch(expression, @"^\s*(sum|max|min|avg|count)\s*\(", RegexOptions.IgnoreCase))
                        groupBy.Add(expression);
                }
            }
            var result = new ReportSqlResult
            {
                SelectSql = " " + string.Join(",", select.ToArray()) + " ",
                WhereSql = GetWhereSql(context),
                GroupBySql = string.Join(",", groupBy.ToArray()),
                DataAuthSql = string.Empty,
                OrderBySql = string.Empty
            };
            result.JoinSql = GetJoinSql(context, result.SelectSql + result.WhereSql + result.GroupBySql + result.OrderBySql,
                string.Join(" ", context.SpecialFields.Values.ToArray()));
            return result;
        }

        /// <summary>A map that marks no root takes the root and the joins it lacks from the report's metadata.</summary>
        private static void AddMetadataJoins(ReportSqlContext context)
        {
            var map = context.FieldsAndLeftTablesMappingInfo;
            if (Root(map) == null)
                foreach (var entry in GetMetadataJoins(context.ReportName))
                    if (AliasOf(map, entry.Key) == null)
                        map[entry.Key] = entry.Value;
        }

        /// <summary>" where 1=1 and ..." of the plan's items on the report's tables (those of its map, or of its metadata where
        /// its map marks no root, as a drill-down's detail ids are read before the report is interpreted).</summary>
        public static string GetWhereSql(ReportSqlContext context)
        {
            AddMetadataJoins(context);
            var where = new StringBuilder(" where 1=1 ");
            foreach (SearchPlanItem item in context.SearchPlanItems)
            {
                if (item.FieldName == null || !item.FieldName.Contains(".") || !IsAlias(context, item.FieldName.Substring(0, item.FieldName.IndexOf('.')))
                    || item.SearchItem != null && !item.SearchItem.CtrlInfo.CanSQL)
                    continue;
                bool hasBegin = !string.IsNullOrEmpty(item.BeginValue), hasEnd = !string.IsNullOrEmpty(item.EndValue);
                if (hasBegin && hasEnd)
                    where.Append(" and " + item.FieldName + " between " + Quote(item.BeginValue) + " and " + Quote(item.EndValue));
                else if (hasBegin)
                    where.Append(" and " + item.FieldName + " = " + Quote(item.BeginValue));
                else if (hasEnd)
                    where.Append(" and " + item.FieldName + " <= " + Quote(item.EndValue));
            }
            return where.ToString();
        }

        /// <summary>" from root" and, parents first, the joins of every alias the given SQL names outside its quoted values or the report's own expressions
        /// (its SpecialFields, which its SQL reads beside the columns) name as the map writes them, and the inner joins whose
        /// condition filters rows.</summary>
        private static string GetJoinSql(ReportSqlContext context, string sql, string reportSql)
        {
            var map = context.FieldsAndLeftTablesMappingInfo;
            string root = Root(map);
            var needed = new List<string>();
            foreach (Match m in Regex.Matches(sql, @"'(?:[^']|'')*'|\b([A-Za-z_][A-Za-z0-9_]*)\s*\."))
                if (m.Groups[1].Success)
                    Need(map, AliasOf(map, m.Groups[1].Value), needed);
            foreach (Match m in Regex.Matches(reportSql, @"\b([A-Za-z_][A-Za-z0-9_]*)\s*\."))
                if (map.ContainsKey(m.Groups[1].Value))
                    Need(map, m.Groups[1].Value, needed);
            foreach (string alias in map.Keys.ToList())
                if (Value(map[alias], Builder.JoinKey).Trim().StartsWith("inner", StringComparison.OrdinalIgnoreCase) && IsFilter(Value(map[alias], Builder.OnKey)))
                    Need(map, alias, needed);
            var join = new StringBuilder();
            context.CurrentLeftTablesCollection.Clear();
            if (root != null)
            {
                join.Append(" from " + Value(map[root], Builder.TableKey).Trim() + " as " + root);
                context.CurrentLeftTablesCollection[root] = string.Empty;
            }
            foreach (string alias in map.Keys.Where(needed.Contains))
                Join(context, alias, join);
            return join.ToString() + " ";
        }

        /// <summary>The join of the alias, after those of the aliases it hangs from.</summary>
        private static void Join(ReportSqlContext context, string alias, StringBuilder join)
        {
            var map = context.FieldsAndLeftTablesMappingInfo;
            if (alias == null || context.CurrentLeftTablesCollection.ContainsKey(alias))
                return;
            context.CurrentLeftTablesCollection[alias] = string.Empty;
            var entry = map[alias];
            foreach (string parent in Value(entry, Builder.ParentKey).Split(','))
                Join(context, AliasOf(map, parent.Trim()), join);
            join.Append(" " + Value(entry, Builder.JoinKey).Trim().ToLower() + "  " + Value(entry, Builder.TableKey).TrimStart() + " as " + alias + " on " + Value(entry, Builder.OnKey));
        }

        private static string Root(Dictionary<string, Dictionary<string, string>> map)
        {
            return map.Keys.FirstOrDefault(k => string.Equals(Value(map[k], Builder.RootKey), "true", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Whether a join condition does more than match keys (alias.column = alias.column, joined by and).</summary>
        private static bool IsFilter(string on)
        {
            string rest = Regex.Replace(on, @"[A-Za-z_][A-Za-z0-9_]*\.[A-Za-z_][A-Za-z0-9_]*\s*=\s*[A-Za-z_][A-Za-z0-9_]*\.[A-Za-z_][A-Za-z0-9_]*|\band\b|[()\s]", string.Empty, RegexOptions.IgnoreCase);
            return rest.Length > 0;
        }

        /// <summary>The report's tables as its metadata holds them, as a join map: the main entity (the first by union section)
        /// is the root; the relation entities of its union section join their RelationEntity. A report made from a query (the
        /// designer's wizard keeps it as its template's ReportSql) reads its main entity from that query.</summary>
        public static Dictionary<string, Dictionary<string, string>> GetMetadataJoins(string reportName)
        {
            var map = new Dictionary<string, Dictionary<string, string>>();
            if (string.IsNullOrEmpty(reportName))
                return map;
            var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("reportName", reportName);
            var rows = session.findDataTable("select r.entityname, case when r.ismainentity = 1 and coalesce(t.reportsql, '') <> '' then '(' || t.reportsql || ')'"
                + " else coalesce(d.tablename, r.dtoname) end as tablename, coalesce(r.ismainentity, 0) as ismainentity,"
                + " r.jointype, r.joinwhere, r.relationentity, coalesce(r.unionsection, 0) as unionsection from eap_reportrelationentity r"
                + " left join eap_dto d on d.name = r.dtoname left join eap_reporttemplate t on t.id = r.ideap_reporttemplate"
                + " where r.reportname = @reportName order by coalesce(r.ismainentity, 0) desc, coalesce(r.unionsection, 0)");
            if (rows.Rows.Count == 0 || Convert.ToInt32(rows.Rows[0]["ismainentity"]) == 0)
                return map;
            object section = rows.Rows[0]["unionsection"];
            foreach (System.Data.DataRow row in rows.Rows)
            {
                if (!Equals(row["unionsection"], section))
                    continue;
                bool isRoot = map.Count == 0;
                map[row["entityname"].ToString()] = Builder.GetLeftTableMapping(row["tablename"].ToString(), isRoot ? " from" : row["jointype"] as string,
                    isRoot ? string.Empty : row["relationentity"] as string, isRoot ? string.Empty : row["joinwhere"] as string, isRoot ? "true" : "false");
            }
            return map;
        }

        private static void Need(Dictionary<string, Dictionary<string, string>> map, string alias, List<string> needed)
        {
            if (alias == null || needed.Contains(alias))
                return;
            needed.Add(alias);
            foreach (string parent in Value(map[alias], Builder.ParentKey).Split(','))
                Need(map, AliasOf(map, parent.Trim()), needed);
        }

        private static bool IsAlias(ReportSqlContext context, string name)
        {
            return AliasOf(context.FieldsAndLeftTablesMappingInfo, name) != null;
        }

        private static string AliasOf(Dictionary<string, Dictionary<string, string>> map, string name)
        {
            return map.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
        }

        private static string Value(Dictionary<string, string> entry, string key)
        {
            string value;
            return entry != null && entry.TryGetValue(key, out value) ? value ?? string.Empty : string.Empty;
        }

        private static string Quote(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }
    }
}
