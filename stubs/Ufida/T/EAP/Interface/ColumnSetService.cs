// Stand-in for the platform's runtime column-set service (implements Ufida.T.EAP.Interface.IColumnSetService) over the column-set
// solutions the IDE keeps (eap_columnsetsolution, eap_columnset): the columns a grid shows, in each user's own order and widths
// (eap_usercolumnset), the fields a list selects, sums and sorts by, and the drop-down grids' columns (eap_dropdowncolumnset).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Interface
{
    public class ColumnSetService : IColumnSetService
    {
        public string GetSelectFieldsByColumnSet(string dtoName, string solutionName, string bussCode)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", solutionName);
            DataTable columns = session.findDataTable("select c.field from eap_columnset c join eap_columnsetsolution s on s.id=c.solutionid"
                + " where s.name=@name and (c.display=1 or c.issystem=1) order by c.colpos");
            return string.Join(",", columns.Rows.Cast<DataRow>().Select(r => r[0].ToString()));
        }

        /// <summary>Each drop-down grid's columns, by its reference key.</summary>
        public Dictionary<string, string> GetDropDownGridAllColumns()
        {
            return DropDownGrids("columns");
        }

        /// <summary>Each drop-down grid's match mode, by its reference key.</summary>
        public Dictionary<string, string> GetDropDownGridAllMatchModes()
        {
            return DropDownGrids("matchmode");
        }

        private static Dictionary<string, string> DropDownGrids(string column)
        {
            return DBSessionFactory.getDBSession().findDataTable("select refkey, " + column + " from eap_dropdowncolumnset").Rows.Cast<DataRow>()
                .ToDictionary(r => r[0].ToString(), r => r[1] == DBNull.Value ? "" : r[1].ToString());
        }

        /// <summary>The columns of the column-set solution (columns Field, Caption, isSystem), in their order.</summary>
        public UFTable GetColumnSetTable(string solutionName, string fields, bool all)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", solutionName);
            return new UFTable(session.findDataTable("select c.field as \"Field\", c.caption as \"Caption\", case when c.issystem = 1 then 'true' else 'false' end as \"isSystem\""
                + " from eap_columnset c join eap_columnsetsolution s on s.id=c.solutionid where s.name=@name order by c.colpos"));
        }

        /// <summary>The solution's columns as the user has them (order and widths), flags as "true" / "false": all of them, or those
        /// shown, system or that must show (the comma list mustShowField among them).</summary>
        public UFTable GetGridValidFieldsInfor(string categoryData, string userId, string solutionName, string mustShowField, string dbAccount, string bussCode, bool all)
        {
            DataTable columns = Columns(userId, solutionName);
            var mustShow = new HashSet<string>((mustShowField ?? "").Split(','), StringComparer.OrdinalIgnoreCase);
            foreach (DataRow row in columns.Rows.Cast<DataRow>().ToList())
            {
                if (mustShow.Contains(row["Field"].ToString()))
                    row["MustSelect"] = "true";
                if (!all && new[] { "Display", "IsSystem", "MustSelect" }.All(flag => (string)row[flag] != "true"))
                    columns.Rows.Remove(row);
            }
            return new UFTable(columns);
        }

        private static DataTable Columns(string userId, string solutionName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("user", userId ?? "");
            session.addParamenter("name", solutionName ?? "");
            return session.findDataTable("select c.id, c.idparent as \"idParent\", c.field as \"Field\", c.caption as \"Caption\", coalesce(u.width, c.width) as \"Width\","
                + " c.align as \"Align\", c.fixed1 as \"Fixed\", c.precision as \"Precision\", c.columnformatstring as \"ColumnFormatString\", c.fieldtype as \"FieldType\","
                + " c.booleantxt as \"BooleanTxt\", c.ordermode as \"OrderMode\"" + Flag("issystem", "IsSystem") + Flag("needsum", "IsTotal") + Flag("display", "Display")
                + Flag("mustselect", "MustSelect") + Flag("needresetbooleantxt", "NeedReSetBooleanTxt") + Flag("ismergecolumn", "IsMergeColumn")
                + " from eap_columnset c join eap_columnsetsolution s on s.id = c.solutionid left join eap_usercolumnset u on u.solutionid = s.id and u.field = c.field"
                + " and u.userid = @user where lower(s.name) = lower(@name) order by coalesce(u.colpos, c.colpos), c.colpos, c.field");
        }

        private static string Flag(string column, string name)
        {
            return ", case when c." + column + " = 1 then 'true' else 'false' end as \"" + name + "\"";
        }

        /// <summary>The fields of the solution to sum, joined by commas.</summary>
        public string GetSumFieldsByColumnSet(string dtoName, string solutionName, string bussCode)
        {
            return string.Join(",", GetNeedSumColumnCollection(null, solutionName));
        }

        /// <summary>Keeps the user's width of the column (its field, or the grid's name of it with "_" for ".").</summary>
        public bool ChangeGridColumnWidth(string userId, string solutionName, string field, int width)
        {
            DataRow column = Columns(userId, solutionName).Rows.Cast<DataRow>().FirstOrDefault(r => GridName(r) == field.Replace('.', '_'));
            return column != null && KeepUserColumn(userId, solutionName, column["Field"].ToString(), "width", width);
        }

        private static string GridName(DataRow column)
        {
            return column["Field"].ToString().Replace('.', '_');
        }

        private static bool KeepUserColumn(string userId, string solutionName, string field, string column, int value)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("user", userId ?? "");
            session.addParamenter("name", solutionName);
            session.addParamenter("field", field);
            session.addParamenter("value", value);
            return session.executeNonQuery("update eap_usercolumnset u set " + column + " = @value from eap_columnsetsolution s where s.id = u.solutionid and lower(s.name) = lower(@name)"
                + " and u.userid = @user and u.field = @field; insert into eap_usercolumnset (userid, solutionid, field, " + column + ") select cast(@user as varchar), s.id, cast(@field as varchar), @value"
                + " from eap_columnsetsolution s where lower(s.name) = lower(@name) and not exists (select 1 from eap_usercolumnset u where u.solutionid = s.id and u.userid = @user"
                + " and u.field = @field)") > 0;
        }

        public bool ChangeGridColumnOrder(string userId, string solutionName, string leftColumn, string rightColumn)
        {
            return ChangeGridColumnOrderForSmartGrid(userId, solutionName, leftColumn, rightColumn);
        }

        /// <summary>Moves the user's column (leftColumn, the one dragged) to the place of the other, keeping the new order of all.</summary>
        public bool ChangeGridColumnOrderForSmartGrid(string userId, string solutionName, string leftColumn, string rightColumn)
        {
            List<DataRow> columns = Columns(userId, solutionName).Rows.Cast<DataRow>().ToList();
            DataRow moved = columns.FirstOrDefault(r => GridName(r) == leftColumn.Replace('.', '_')), place = columns.FirstOrDefault(r => GridName(r) == rightColumn.Replace('.', '_'));
            if (moved == null || place == null)
                return false;
            int to = columns.IndexOf(place);
            columns.Remove(moved);
            columns.Insert(to, moved);
            for (int i = 0; i < columns.Count; i++)
                KeepUserColumn(userId, solutionName, columns[i]["Field"].ToString(), "colpos", i + 1);
            return true;
        }

        /// <summary>The fields of the solution to sum, in their order.</summary>
        public string[] GetNeedSumColumnCollection(string userId, string solutionName)
        {
            return Columns(userId, solutionName).Rows.Cast<DataRow>().Where(r => (string)r["IsTotal"] == "true").Select(r => r["Field"].ToString()).ToArray();
        }

        public string GetSortClauseFromColumnSet(string userId, string solutionName)
        {
            return GetSortClauseFromColumnSet(userId, solutionName, null, false);
        }

        public string GetSortClauseFromColumnSet(string userId, string solutionName, bool brackets)
        {
            return GetSortClauseFromColumnSet(userId, solutionName, null, brackets);
        }

        public string GetSortClauseFromColumnSet(string userId, string solutionName, string dtoName)
        {
            return GetSortClauseFromColumnSet(userId, solutionName, dtoName, false);
        }

        /// <summary>"field asc, field2 desc" for the columns that have a sort order (OrderMode), in the user's order of the columns;
        /// a field is put in brackets and after "dtoName." when asked.</summary>
        public string GetSortClauseFromColumnSet(string userId, string solutionName, string dtoName, bool brackets)
        {
            return string.Join(", ", Columns(userId, solutionName).Rows.Cast<DataRow>().Where(r => (r["OrderMode"] as string ?? "").Trim() != "")
                .Select(r => (string.IsNullOrEmpty(dtoName) ? "" : dtoName + ".") + (brackets ? "[" + r["Field"] + "]" : r["Field"]) + " " + r["OrderMode"].ToString().Trim()));
        }

        public bool SetColumnSetFieldDisplayValue(string solutionName, string fieldName, bool display)
        {
            return SetColumn(solutionName, fieldName, "display", display ? 1 : 0);
        }

        public bool SetColumnSetFieldSystemValue(string solutionName, string fieldName, bool isSystem)
        {
            return SetColumn(solutionName, fieldName, "issystem", isSystem ? 1 : 0);
        }

        public bool SetColumnSetFieldPrecisionValue(string solutionName, string fieldName, int precision)
        {
            return SetColumn(solutionName, fieldName, "precision", precision);
        }

        private static bool SetColumn(string solutionName, string fieldName, string column, int value)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", solutionName);
            session.addParamenter("field", fieldName);
            session.addParamenter("value", value);
            return session.executeNonQuery("update eap_columnset c set " + column + " = @value from eap_columnsetsolution s where s.id = c.solutionid"
                + " and lower(s.name) = lower(@name) and c.field = @field") > 0;
        }

        /// <summary>The fields of the solution that have a precision, with it.</summary>
        public NameValueCollection GetColumnSetPrecisionFields(string solutionName)
        {
            var fields = new NameValueCollection();
            foreach (DataRow row in Columns(null, solutionName).Rows)
                if (row["Precision"] != DBNull.Value)
                    fields.Add(row["Field"].ToString(), row["Precision"].ToString());
            return fields;
        }

        /// <summary>The columns a reference can be searched by: those it shows (not system columns), in the user's order; only the
        /// fields of screenSearchFields (a comma list) when it names any.</summary>
        public UFTable GetRefCurrentSearchColumnsTable(string categoryData, string columnSetKey, string userId, string dbAccount, string bussCode, string screenSearchFields)
        {
            DataTable columns = Columns(userId, columnSetKey);
            var screen = new HashSet<string>((screenSearchFields ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), StringComparer.OrdinalIgnoreCase);
            foreach (DataRow row in columns.Rows.Cast<DataRow>().ToList())
                if ((string)row["Display"] != "true" || (string)row["IsSystem"] == "true" || screen.Count > 0 && !screen.Contains(row["Field"].ToString()))
                    columns.Rows.Remove(row);
            return new UFTable(columns);
        }
    }
}
