// Stand-in for the platform's report SQL helper (Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder): the WHERE clause of a search plan.
using System.Collections.Generic;

namespace Ufida.T.BAP.BusinessApplication.Report.Util
{
    public static class ReportSqlBuilder
    {
        public static Dictionary<string, string> GetLeftTableMapping(string table, string join, string parents, string on, string isRoot)
        {
            return Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping(table, join, parents, on, isRoot);
        }

        /// <summary>" where 1=1 and ..." from the context's search plan.</summary>
        public static string GetWhereSql(ReportSqlContext context)
        {
            return ReportSqlInterpreter.GetWhereSql(context);
        }

        /// <summary>" and column in (...)" for the marketing organ the search plan names (the field under
        /// MarketingOrganFieldName, IdMarketingOrgan or MarketingOrganID); with its ContainChild item true, the
        /// organs below the chosen ones (AA_MarketingOrgan.idparent) count too. Empty when the plan names none.</summary>
        public static string GetSearchWhereSQL(Dictionary<MarketingOrganSearchFields, string> fields, Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo searchPlanInfo, string column)
        {
            string field = null;
            foreach (MarketingOrganSearchFields key in new[] { MarketingOrganSearchFields.MarketingOrganFieldName, MarketingOrganSearchFields.IdMarketingOrgan, MarketingOrganSearchFields.MarketingOrganID })
                if (fields.ContainsKey(key))
                    field = fields[key];
            var item = field == null || searchPlanInfo == null ? null : searchPlanInfo.SearchPlanItems[field];
            if (item == null || string.IsNullOrEmpty(item.BeginValue))
                return string.Empty;
            var ids = new List<string>();
            foreach (string id in item.BeginValue.Split(','))
                if (id.Trim().Length > 0)
                    ids.Add("'" + id.Trim().Replace("'", "''") + "'");
            string list = string.Join(",", ids.ToArray());
            string childKey;
            var child = fields.TryGetValue(MarketingOrganSearchFields.ContainChild, out childKey) ? searchPlanInfo.SearchPlanItems[childKey] : null;
            if (child != null && (child.BeginValue == "1" || string.Equals(child.BeginValue, "true", System.StringComparison.OrdinalIgnoreCase)))
                return " and (" + column + " in (" + list + ") or " + column + " in (select id from AA_MarketingOrgan where idparent in (" + list + ")))";
            return " and " + column + " in (" + list + ")";
        }

        /// <summary>The row-permission condition of the user over the permission DTO -> column map, to follow an "and"
        /// (" 1=1 " when nothing restricts the user).</summary>
        public static string GetDataAuthSql(object userId, Dictionary<string, string> dataAuthFieldMapping)
        {
            var service = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Privilege.Interface.IHoldRowAuthService)) as Ufida.T.EAP.Privilege.Interface.IHoldRowAuthService;
            string conditions = service == null ? null : service.GetDataAuth(userId == null ? null : userId.ToString(), dataAuthFieldMapping);
            return string.IsNullOrEmpty(conditions) ? " 1=1 " : conditions;
        }

        /// <summary>The condition of one plan item over its field: a range, a list or one value; empty when it has no value.</summary>
        public static string GetSqlWhereByItemInfo(Ufida.T.EAP.QueryExt.DTO.SearchPlanItem item)
        {
            if (item == null || string.IsNullOrEmpty(item.BeginValue))
                return string.Empty;
            if (!string.IsNullOrEmpty(item.EndValue))
                return " " + item.FieldName + " >= " + Quote(item.BeginValue) + " and " + item.FieldName + " <= " + Quote(item.EndValue);
            var values = new List<string>();
            foreach (string value in item.BeginValue.Split(','))
                values.Add(Quote(value.Trim()));
            return " " + item.FieldName + " in (" + string.Join(",", values.ToArray()) + ")";
        }

        private static string Quote(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }

        /// <summary>" and column in (...)": the level value and every item below it in the hierarchy table (idparent, idson).</summary>
        public static string GetLevelSql(string levelValue, string parentTable, string column)
        {
            return Ufida.T.BAP.Util.ReportSqlBuilder.GetLevelSql(levelValue, parentTable, column);
        }

        /// <summary>The conditions of the context's own search plan (as GetWhereSql, without the leading " where 1=1").</summary>
        public static string GetWhereSqlFromSelfBySearchService(ReportSqlContext context)
        {
            return GetWhereSql(context).Replace(" where 1=1 ", string.Empty);
        }

        /// <summary>The conditions of the grouped row the drill-down came from (its group values in the link).</summary>
        public static string GetWhereSqlFromLinkGroup(ReportSqlContext context)
        {
            return GetWhereSqlFromLink(context);
        }

        /// <summary>The user-defined-field columns of a voucher alias, a line "alias.column aliascolumn," each: the private text and
        /// decimal items (6 of a main-and-detail voucher, 4 of a main object, else 5) and the public ones (6, 4, else none). A union's
        /// branches carry a decimal null for the decimals (but a balance's private ones).</summary>
        public static string SqlCategoryOfDefine(string alias, UserDefineSourceType sourceType, bool isUnion)
        {
            int pri = sourceType == UserDefineSourceType.MainAndDetail ? 6 : sourceType == UserDefineSourceType.MainObject ? 4 : 5;
            int pub = sourceType == UserDefineSourceType.MainAndDetail ? 6 : sourceType == UserDefineSourceType.MainObject ? 4 : 0;
            var lines = new System.Text.StringBuilder("\n");
            foreach (var item in new[] { new { Kind = "pri", Count = pri }, new { Kind = "pub", Count = pub } })
                foreach (string type in new[] { "nvc", "decm" })
                    for (int i = 1; i <= item.Count; i++)
                    {
                        string column = item.Kind + "userdef" + type + i;
                        bool nulled = isUnion && type == "decm" && !(item.Kind == "pri" && sourceType == UserDefineSourceType.Balance);
                        lines.Append((nulled ? "cast(null as numeric(28,8))" : alias + "." + column) + " " + alias + column + ",\n");
                    }
            return lines.ToString();
        }

        /// <summary>The WHERE conditions of a drill-down: the source report's search plan, as GetWhereSql.</summary>
        public static string GetWhereSqlFromLink(ReportSqlContext context)
        {
            return GetWhereSql(context);
        }
    }
}
