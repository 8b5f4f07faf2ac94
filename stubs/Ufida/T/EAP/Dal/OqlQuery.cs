// Part of the data stand-in (no platform type): runs the OQL that a module's list services take (fields and conditions as
// Entity.Field, Entity.Reference.Field or [Entity.Reference].Field) on the module's tables. The caller names each entity's
// table as an alias of the entity's name; a reference (Entity.Reference) is a left join of the archive of that name on the
// entity's Id<Reference> column. A field comes back as a column named Entity_Reference_Field, as the grids name it.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace Ufida.T.EAP.Dal
{
    public static class OqlQuery
    {
        /// <summary>The archive table of a reference name.</summary>
        private static readonly Dictionary<string, string> archives = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "inventory", "aa_inventory" }, { "partner", "aa_partner" }, { "customer", "aa_partner" }, { "unit", "aa_unit" },
            { "baseunit", "aa_unit" }, { "warehouse", "aa_warehouse" }, { "currency", "aa_currency" }, { "marketingorgan", "aa_marketingorgan" },
            { "department", "aa_department" }, { "person", "aa_person" }, { "clerk", "aa_person" },
        };

        /// <summary>The rows of "select fields from ... where ... orderBy" over the entities' tables (from: "table Entity join ...").</summary>
        public static DataTable Find(string from, string fields, string where, string orderBy)
        {
            var joins = new List<string>();
            string select = string.Join(", ", (fields ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Trim())
                .Select(f => Path(f, joins) + " as \"" + f.Replace('.', '_') + "\""));
            string sql = "select " + (select == "" ? "*" : select) + " from " + from;
            string condition = Paths(where, joins), order = Paths(orderBy, joins);
            return DBSessionFactory.getDBSession().findDataTable(sql + string.Concat(joins) + (string.IsNullOrWhiteSpace(condition) ? "" : " where " + condition) + " " + order);
        }

        /// <summary>The text with each path outside its literals as a column of a joined alias.</summary>
        private static string Paths(string text, List<string> joins)
        {
            string[] parts = Regex.Split(text ?? "", "('(?:[^']|'')*')");
            for (int i = 0; i < parts.Length; i += 2)
                parts[i] = Regex.Replace(Regex.Replace(parts[i], @"\[(\w+(?:\.\w+)*)\]", m => Alias(m.Groups[1].Value, joins)),
                    @"(?<![\w""@])([A-Za-z_]\w*(?:\.[A-Za-z_]\w*){2,})", m => Path(m.Groups[1].Value, joins));
            return string.Concat(parts);
        }

        /// <summary>Entity.Reference.Field as "entity.reference".field; Entity.Field as it is.</summary>
        private static string Path(string path, List<string> joins)
        {
            int last = path.LastIndexOf('.');
            if (last < 0 || path.IndexOf('.') == last)
                return path;
            return Alias(path.Substring(0, last), joins) + "." + path.Substring(last + 1);
        }

        /// <summary>The quoted alias of an entity or reference path, joining the references it goes through.</summary>
        private static string Alias(string path, List<string> joins)
        {
            string alias = "\"" + path.ToLowerInvariant() + "\"";
            int last = path.LastIndexOf('.');
            string table;
            if (last < 0 || !archives.TryGetValue(path.Substring(last + 1), out table))
                return alias;
            string join = " left join " + table + " " + alias + " on " + alias + ".id = " + Alias(path.Substring(0, last), joins) + ".id" + path.Substring(last + 1).ToLowerInvariant();
            if (!joins.Contains(join))
                joins.Add(join);
            return alias;
        }
    }
}
