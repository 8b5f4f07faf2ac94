// Stand-in implementation of the DTO dictionary service (IDTODictService; not named DTODictService, the name of a class of 088 in a namespace the same files import): scripts a table's rows, and those of its child tables, as INSERT statements.
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DTO;

namespace Ufida.T.EAP.Interface
{
    public class DTODictStandInService : IDTODictService
    {
        public string ExportTableDataSQL(TableExportSQLInfo table)
        {
            var script = new StringBuilder();
            Export(table, table.Where, new object[0], script);
            return script.ToString();
        }

        // The runtime DTO dictionary that the IDE (088) calls is not in the stand-in: its calls are refused.
        public Domains.DTOInfo getDtoByName(string dtoName) { throw NotInStandIn("getDtoByName"); }
        public Domains.DTOPropertyInfo[] getDtoProperties(Domains.DTOInfo dto) { throw NotInStandIn("getDtoProperties"); }
        public Domains.DTORelation[] getRelations(Domains.DTOInfo dto) { throw NotInStandIn("getRelations"); }
        public void createTableByDto(Domains.DTOInfo dto) { throw NotInStandIn("createTableByDto"); }
        public void createDtoByTable(Domains.DTOInfo dto) { throw NotInStandIn("createDtoByTable"); }
        public void deleteDto(Domains.DTOInfo dto) { throw NotInStandIn("deleteDto"); }
        public void deleteRelationByIdDTO(string idDto) { throw NotInStandIn("deleteRelationByIdDTO"); }
        public void CreateNewOnlyRelation(Domains.DTORelation relation) { throw NotInStandIn("CreateNewOnlyRelation"); }
        public void createNewDtoProperty(Domains.DTOInfo dto, Domains.DTOPropertyInfo property, int fieldSort) { throw NotInStandIn("createNewDtoProperty"); }

        private static NotSupportedException NotInStandIn(string member)
        {
            return new NotSupportedException("IDTODictService." + member + " is not in the stand-in");
        }

        /// <summary>The rows of the table that the filter picks: its {n} are the values given, passed as parameters.</summary>
        private static void Export(TableExportSQLInfo table, string where, object[] values, StringBuilder script)
        {
            DBSession session = DBSessionFactory.getDBSession();
            for (int i = 0; i < values.Length; i++)
            {
                where = where.Replace("'{" + i + "}'", "@p" + i).Replace("{" + i + "}", "@p" + i);
                session.addParamenter("@p" + i, values[i]);
            }
            DataTable rows = session.findDataTable("select * from " + table.TableName + (string.IsNullOrWhiteSpace(where) ? "" : " where " + where));
            if (!string.IsNullOrEmpty(table.Memo))
                script.AppendLine(table.Memo);
            string columns = string.Join(",", rows.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            foreach (DataRow row in rows.Rows)
            {
                script.AppendLine("insert into " + table.TableName + " (" + columns + ") values (" + string.Join(",", row.ItemArray.Select(Literal)) + ");");
                if (table.SubTabls == null)
                    continue;
                foreach (TableExportSQLInfo child in table.SubTabls)
                    Export(child, child.Where, (child.RelatedParentFields ?? "").Split(',').Select(f => row[f.Trim()]).ToArray(), script);
            }
        }

        private static string Literal(object value)
        {
            if (value == null || value == DBNull.Value)
                return "NULL";
            if (value is bool)
                return (bool)value ? "1" : "0";
            if (value is DateTime)
                return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            if (value is IFormattable && !(value is Guid))
                return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            return "'" + value.ToString().Replace("'", "''") + "'";
        }
    }
}
