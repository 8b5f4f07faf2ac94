// Stand-in for the platform's OQL helper (Ufida.T.EAP.Domains.NewDTOSqlHelper): the standard OQL of a field list or an
// id condition, the SQL of an OQL command over a DTO (by the deep-search persister), and the insert / update / delete
// text of a DTO's row (a new row without an id gets one), its values added to the session as parameters; columns are
// the table's own (quoted), so a keyword column name needs no brackets.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.Domains
{
    public static class NewDTOSqlHelper
    {
        private static int parameterNumber;

        public static string getCreateString(DBSession session, DTO dto, object parent, OqlCommand oql)
        {
            if (dto.ID == null || dto.ID.ToString().Length == 0)
                dto.ID = ObjectID.NewObjectID().ToString();
            var columns = new List<string>();
            var values = new List<string>();
            foreach (KeyValuePair<string, PropertyInfo> column in DTOTables.Columns(dto.GetType()))
            {
                columns.Add("\"" + column.Key + "\"");
                values.Add(Parameter(session, DTOTables.ForColumn(dto.GetType(), column.Key, NewDTOPersister.ColumnValue(NewDTOPersister.FieldValue(dto, column.Key)))));
            }
            return "insert into " + DTOTables.TableOf(dto.GetType()) + " (" + string.Join(",", columns) + ") values (" + string.Join(",", values) + ");";
        }

        /// <summary>The update of the fields named (all the DTO's columns when none are named); null when there is none to set.</summary>
        public static string getUpdateString(OqlCommand oql, DBSession session, DTO dto, bool checkTs, List<string> fields, object parent)
        {
            var sets = new List<string>();
            foreach (KeyValuePair<string, PropertyInfo> column in DTOTables.Columns(dto.GetType()))
            {
                if (column.Key == "id" || (fields != null && fields.Count > 0 && !fields.Any(f => string.Equals(f, column.Key, System.StringComparison.OrdinalIgnoreCase))))
                    continue;
                // a DTO reference that was not read (null) keeps its column
                if (typeof(DTO).IsAssignableFrom(column.Value.PropertyType) && column.Value.GetValue(dto, null) == null)
                    continue;
                sets.Add("\"" + column.Key + "\"=" + Parameter(session, DTOTables.ForColumn(dto.GetType(), column.Key, NewDTOPersister.ColumnValue(column.Value.GetValue(dto, null)))));
            }
            if (sets.Count == 0)
                return null;
            return "update " + DTOTables.TableOf(dto.GetType()) + " set " + string.Join(",", sets) + " where id=" + Parameter(session, NewDTOPersister.KeyValue(dto.ID)) + ";";
        }

        /// <summary>The delete of the DTO's row, its id written in the text (this form takes no session).</summary>
        public static string getDeleteString(DTO dto, bool checkTs)
        {
            return "delete from " + DTOTables.TableOf(dto.GetType()) + " where id='" + (dto.ID == null ? "" : dto.ID.ToString().Replace("'", "''")) + "';";
        }

        private static string Parameter(DBSession session, object value)
        {
            string name = "p" + Interlocked.Increment(ref parameterNumber);
            session.addParamenter(name, NewDTOPersister.ColumnValue(value));
            return "@" + name;
        }

        public static string GetStandSelectFieldOqlString(string columnFields)
        {
            return columnFields;
        }

        /// <summary>The condition on the row's id; a text that is already a condition stays as it is.</summary>
        public static string GetStandWhereOqlString(string idOrWhere)
        {
            if (string.IsNullOrEmpty(idOrWhere) || idOrWhere.IndexOfAny(new[] { '=', ' ' }) >= 0)
                return idOrWhere;
            return "id='" + idOrWhere.Replace("'", "''") + "'";
        }

        public static string getDeepSearchSql(DTO dto, OqlCommand cmd, bool distinct)
        {
            return "select " + (distinct ? "distinct " : "") + cmd.SelectOql + DTOPersister.From(dto, cmd.SelectOql + " " + cmd.WhereOql)
                + (string.IsNullOrEmpty(cmd.WhereOql) ? string.Empty : " where " + cmd.WhereOql);
        }
    }
}
