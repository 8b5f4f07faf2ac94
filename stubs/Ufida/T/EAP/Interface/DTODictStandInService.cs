// Stand-in implementation of the DTO dictionary service (IDTODictService; not named DTODictService, the name of a class of 088 in a namespace the same files import): the runtime entity dictionary on eap_dto, eap_dtoproperty and eap_dtorelation (read, record, delete an entity, its properties, relations and table), and a table's rows, with those of its child tables, scripted as INSERT statements.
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

        /// <summary>The entity of that name (eap_dto) with its properties, null if there is none.</summary>
        public Domains.DTOInfo getDtoByName(string dtoName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", dtoName);
            DataTable table = session.findDataTable("select id, name, title, tablename, classname, idpackage from eap_dto where name=@name");
            if (table.Rows.Count == 0)
                return null;
            DataRow row = table.Rows[0];
            var dto = new Domains.DTOInfo { Id = row["id"].ToString(), Name = row["name"] as string, Title = row["title"] as string,
                TableName = row["tablename"] as string, ClassName = row["classname"] as string, IdPackage = row["idpackage"] as string };
            dto.ID = dto.Id;
            dto.Properties.AddRange(getDtoProperties(dto));
            return dto;
        }

        /// <summary>The entity's properties (eap_dtoproperty) in their order; the stored type text, length and target entity ride along
        /// as the dynamic fields type, fieldlength and idtodto, so that a copy keeps them.</summary>
        public Domains.DTOPropertyInfo[] getDtoProperties(Domains.DTOInfo dto)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("iddto", dto.Id);
            return session.findDataTable("select * from eap_dtoproperty where iddto=@iddto order by sortno").Rows.Cast<DataRow>().Select(row =>
            {
                var property = new Domains.DTOPropertyInfo { Id = row["id"].ToString(), IdDto = dto.Id, Name = row["name"] as string, Title = row["title"] as string,
                    FieldName = row["fieldname"] as string, NotNull = Convert.ToInt32(row["notnull"] == DBNull.Value ? 0 : row["notnull"]) != 0,
                    DefineLevel = (Domains.DefineLevel)Convert.ToInt32(row["definelevel"] == DBNull.Value ? 0 : row["definelevel"]), Type = TypeOf(row["type"] as string) };
                property.ID = property.Id;
                property.SetDynamicFieldValue("type", row["type"] as string);
                property.SetDynamicFieldValue("fieldlength", row["fieldlength"] == DBNull.Value ? 0 : Convert.ToInt32(row["fieldlength"]));
                property.SetDynamicFieldValue("idtodto", row["idtodto"] as string);
                return property;
            }).ToArray();
        }

        /// <summary>The relations (eap_dtorelation) from or to the entity.</summary>
        public Domains.DTORelation[] getRelations(Domains.DTOInfo dto)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", dto.Id);
            return session.findDataTable("select * from eap_dtorelation where idfromdto=@id or idtodto=@id").Rows.Cast<DataRow>().Select(row => new Domains.DTORelation
            {
                Id = row["id"].ToString(), IdFromDto = row["idfromdto"] as string, IdToDto = row["idtodto"] as string, IdProperty = row["idproperty"] as string,
                IdFromProperty = row["idfromproperty"] as string, IdToProperty = row["idtoproperty"] as string,
                RelationType = (Domains.RelationType)Convert.ToInt32(row["relationtype"] == DBNull.Value ? 0 : row["relationtype"]),
                Dependency = Convert.ToInt32(row["dependency"] == DBNull.Value ? 0 : row["dependency"]) != 0
            }).ToArray();
        }

        /// <summary>Creates the entity's table: a column for each property that has a field, save those of the System level and the
        /// references and collections (kept in other tables).</summary>
        public void createTableByDto(Domains.DTOInfo dto)
        {
            var columns = dto.Properties.Where(p => !string.IsNullOrEmpty(p.FieldName) && p.DefineLevel != Domains.DefineLevel.System)
                .Select(p => new { p.FieldName, Type = ColumnType(p) }).Where(c => c.Type != null).Select(c => "[" + c.FieldName + "] " + c.Type);
            DBSessionFactory.getDBSession().executeNonQuery("create table [" + dto.TableName + "] (" + string.Join(", ", columns) + ")");
        }

        /// <summary>Records the entity and its properties (eap_dto, eap_dtoproperty).</summary>
        public void createDtoByTable(Domains.DTOInfo dto)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", dto.Id);
            session.addParamenter("name", dto.Name);
            session.addParamenter("title", dto.Title);
            session.addParamenter("tablename", dto.TableName);
            session.addParamenter("classname", dto.ClassName);
            session.addParamenter("idpackage", dto.IdPackage == null ? null : dto.IdPackage.ToString());
            session.executeNonQuery("insert into eap_dto (id, name, title, tablename, classname, idpackage) values (@id, @name, @title, @tablename, @classname, @idpackage)");
            for (int i = 0; i < dto.Properties.Count; i++)
                createNewDtoProperty(dto, dto.Properties[i], i);
        }

        /// <summary>Deletes the entity, its properties and its table.</summary>
        public void deleteDto(Domains.DTOInfo dto)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", dto.Id);
            session.executeNonQuery("delete from eap_dtoproperty where iddto=@id; delete from eap_dto where id=@id");
            if (!string.IsNullOrEmpty(dto.TableName))
                DBSessionFactory.getDBSession().executeNonQuery("drop table if exists [" + dto.TableName + "]");
        }

        /// <summary>Deletes the relations from or to the entity.</summary>
        public void deleteRelationByIdDTO(string idDto)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", idDto);
            session.executeNonQuery("delete from eap_dtorelation where idfromdto=@id or idtodto=@id");
        }

        /// <summary>Records the relation only (no column or property is made for it).</summary>
        public void CreateNewOnlyRelation(Domains.DTORelation relation)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", relation.Id);
            session.addParamenter("idfromdto", relation.IdFromDto);
            session.addParamenter("idtodto", relation.IdToDto);
            session.addParamenter("relationtype", (int)relation.RelationType);
            session.addParamenter("idproperty", relation.IdProperty);
            session.addParamenter("idfromproperty", relation.IdFromProperty);
            session.addParamenter("idtoproperty", relation.IdToProperty);
            session.addParamenter("dependency", relation.Dependency ? 1 : 0);
            session.executeNonQuery("insert into eap_dtorelation (id, idfromdto, idtodto, relationtype, idproperty, idfromproperty, idtoproperty, dependency)"
                + " values (@id, @idfromdto, @idtodto, @relationtype, @idproperty, @idfromproperty, @idtoproperty, @dependency)");
        }

        /// <summary>Records the property at that place, and gives the entity's table its column when the table is there.</summary>
        public void createNewDtoProperty(Domains.DTOInfo dto, Domains.DTOPropertyInfo property, int fieldSort)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", property.Id);
            session.addParamenter("iddto", dto.Id);
            session.addParamenter("name", property.Name);
            session.addParamenter("title", property.Title);
            session.addParamenter("type", property.GetDynamicFieldValue("type") ?? property.Type.ToString());
            session.addParamenter("fieldname", property.FieldName);
            session.addParamenter("fieldlength", property.GetDynamicFieldValue("fieldlength") ?? 0);
            session.addParamenter("definelevel", (int)property.DefineLevel);
            session.addParamenter("notnull", property.NotNull ? 1 : 0);
            session.addParamenter("sortno", fieldSort);
            session.addParamenter("idtodto", property.GetDynamicFieldValue("idtodto"));
            session.executeNonQuery("insert into eap_dtoproperty (id, iddto, name, title, type, fieldname, fieldlength, definelevel, \"notnull\", sortno, idtodto)"
                + " values (@id, @iddto, @name, @title, @type, @fieldname, @fieldlength, @definelevel, @notnull, @sortno, @idtodto)");
            string type = ColumnType(property);
            if (string.IsNullOrEmpty(dto.TableName) || string.IsNullOrEmpty(property.FieldName) || property.DefineLevel == Domains.DefineLevel.System || type == null
                || DBSessionFactory.getDBSession().TableFieldInfo(dto.TableName).Rows.Count == 0)
                return;
            DBSessionFactory.getDBSession().executeNonQuery("alter table [" + dto.TableName + "] add column if not exists [" + property.FieldName + "] " + type);
        }

        /// <summary>The property type of the stored type text (ID and the other texts of a key or a plain value are strings).</summary>
        private static Domains.FieldType TypeOf(string type)
        {
            Domains.FieldType result;
            if (string.Equals(type, "Bool", StringComparison.OrdinalIgnoreCase))
                return Domains.FieldType.Boolean;
            if (string.Equals(type, "Byte", StringComparison.OrdinalIgnoreCase) || string.Equals(type, "Long", StringComparison.OrdinalIgnoreCase))
                return Domains.FieldType.Int;
            return Enum.TryParse(type, true, out result) ? result : Domains.FieldType.String;
        }

        /// <summary>The column type of a property, null for a reference or a collection (no column).</summary>
        private static string ColumnType(Domains.DTOPropertyInfo property)
        {
            string type = (property.GetDynamicFieldValue("type") as string ?? property.Type.ToString()).ToLowerInvariant();
            int length = Convert.ToInt32(property.GetDynamicFieldValue("fieldlength") ?? 0);
            switch (type)
            {
                case "id": return "varchar(36)";
                case "int": return "int";
                case "byte": return "smallint";
                case "long": return "bigint";
                case "decimal": return "decimal(28, 14)";
                case "double": return "float";
                case "bool": case "boolean": return "smallint";
                case "date": case "datetime": case "timestamp": return "timestamp";
                case "enum": return "varchar(36)";
                case "obj": case "dto": case "dtocollection": case "list": case "subtable": return null;
                default: return length > 0 && length < 4000 ? "varchar(" + length + ")" : "text";
            }
        }

        /// <summary>The rows of the table that the filter picks: its {n} are the values given, passed as parameters. Only the stored
        /// columns are scripted, named as the database takes them back (a generated column, as SQL Server's computed ones, takes no value).</summary>
        private static void Export(TableExportSQLInfo table, string where, object[] values, StringBuilder script)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("table", table.TableName.ToLowerInvariant());
            string columns = string.Join(",", session.findDataTable("select quote_ident(column_name) from information_schema.columns where table_schema = current_schema()"
                + " and table_name = @table and is_generated = 'NEVER' order by ordinal_position").Rows.Cast<DataRow>().Select(c => c[0]));
            for (int i = 0; i < values.Length; i++)
            {
                where = where.Replace("'{" + i + "}'", "@p" + i).Replace("{" + i + "}", "@p" + i);
                session.addParamenter("@p" + i, values[i]);
            }
            DataTable rows = session.findDataTable("select " + columns + " from " + table.TableName + (string.IsNullOrWhiteSpace(where) ? "" : " where " + where));
            if (!string.IsNullOrEmpty(table.Memo))
                script.AppendLine(table.Memo);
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
