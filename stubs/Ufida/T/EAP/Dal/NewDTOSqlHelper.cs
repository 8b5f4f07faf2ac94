// Stand-in for the platform's DTO SQL builder (Ufida.T.EAP.Dal.NewDTOSqlHelper): the insert / update / delete text for
// a DTO's row (a new row without an id gets one), its values added to the session as parameters. Columns are the table's own (quoted), so a keyword
// column name needs no brackets.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Dal
{
    using DTO = Ufida.T.EAP.Domains.DTO;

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
                values.Add(Parameter(session, column.Value.GetValue(dto, null)));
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
                sets.Add("\"" + column.Key + "\"=" + Parameter(session, column.Value.GetValue(dto, null)));
            }
            if (sets.Count == 0)
                return null;
            return "update " + DTOTables.TableOf(dto.GetType()) + " set " + string.Join(",", sets) + " where id=" + Parameter(session, NewDTOPersister.KeyValue(dto.ID)) + ";";
        }

        public static string getDeleteString(DBSession session, DTO dto)
        {
            return "delete from " + DTOTables.TableOf(dto.GetType()) + " where id=" + Parameter(session, NewDTOPersister.KeyValue(dto.ID)) + ";";
        }

        private static string Parameter(DBSession session, object value)
        {
            string name = "p" + Interlocked.Increment(ref parameterNumber);
            session.addParamenter(name, NewDTOPersister.ColumnValue(value));
            return "@" + name;
        }
    }
}
