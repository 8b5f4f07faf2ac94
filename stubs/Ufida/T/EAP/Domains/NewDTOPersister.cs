// Stand-in for the platform's DTO persister (Ufida.T.EAP.Domains.NewDTOPersister): saves and reads DTOs in their tables on
// the data stand-in. A DTO type has one table (DTOTables); its public scalar properties map to the table's columns of
// the same name, lower case (only the columns the table has). Child collections of DTOs are saved and read with the
// parent, joined by the child's key property named in DTOTables. An enumeration item property keeps the item's id; a
// DTO reference is kept by its id in the column "id" + its name (also where an id property of that name is left empty), one named
// "<name>DTO" (CategoryTreeDTO) in the column "<name>id" where that property is left empty. A query's
// "<DTO>.<reference>.<field>" (or "<reference>.<field>") is that field of the row the reference names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Domains
{
    public class NewDTOPersister
    {
        /// <summary>Saves the DTO by its status: New inserts, Modified updates, Deleted deletes; then it is Unchanged.</summary>
        public void SaveDto(DTO dto)
        {
            Save(dto, false);
        }

        /// <summary>Saves the DTO and, level by level, its child collections.</summary>
        public void SaveMultilayer(DTO dto)
        {
            Save(dto, true);
        }

        public void SaveMultilayer(DTO dto, OqlCommand oql)
        {
            Save(dto, true);
        }

        /// <summary>Saves each DTO of the batch by its status.</summary>
        public void BatchExcute(DTOCommands commands)
        {
            foreach (DTO dto in commands)
                SaveDto(dto);
        }

        public void Create(DTO dto)
        {
            Insert(dto);
        }

        /// <summary>Updates the DTO's row, after the app event "type name.BeforeUpdate" has had the DTO.</summary>
        public void Update(DTO dto)
        {
            Ufida.T.EAP.AppBase.AppManager.Web[dto.GetType().Name + ".BeforeUpdate"].Invoke(this, new Ufida.T.EAP.AppBase.AppEventArgs(dto));
            DBSession session = DBSessionFactory.getDBSession();
            session.executeNonQuery(NewDTOSqlHelper.getUpdateString(new OqlCommand(), session, dto, false, null, null));
            Loaded(dto);
        }

        public void Delete(DTO dto)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", KeyValue(dto.ID));
            session.executeNonQuery("delete from " + DTOTables.TableOf(dto.GetType()) + " where id=@id");
        }

        /// <summary>Deletes the rows of the DTO's table that the where text selects.</summary>
        public void Delete(DTO dto, OqlCommand oql)
        {
            DBSessionFactory.getDBSession().executeNonQuery("delete from " + DTOTables.TableOf(dto.GetType()) + Where(oql.WhereOql));
        }

        public IList Search(DTO dto, OqlCommand oql)
        {
            return Find(dto.GetType(), oql.SelectOql, oql.WhereOql, 1);
        }

        public UFTable SearchTable(DTO dto, OqlCommand oql)
        {
            return new UFTable(Table(dto.GetType(), oql.SelectOql, oql.WhereOql));
        }

        /// <summary>One page (from 1) of the rows, with the size of the whole in PagePara.</summary>
        public UFTable SearchTablePage(out int totalCount, out int totalPage, int currentPage, int pageSize, DTO dto, OqlCommand oql)
        {
            DataTable all = Table(dto.GetType(), oql.SelectOql, oql.WhereOql);
            totalCount = all.Rows.Count;
            totalPage = pageSize <= 0 ? 1 : (totalCount + pageSize - 1) / pageSize;
            DataTable page = all.Clone();
            foreach (DataRow row in all.Rows.Cast<DataRow>().Skip(pageSize <= 0 ? 0 : (currentPage - 1) * pageSize).Take(pageSize <= 0 ? totalCount : pageSize))
                page.ImportRow(row);
            return new UFTable(page) { PagePara = new PagePara { TotalCount = totalCount, TotalPageNum = totalPage } };
        }

        public DTO SearchByID(DTO dto, object id)
        {
            return FindById(dto.GetType(), id, 3);
        }

        public int GetCount(DTO dto, string whereSql)
        {
            return DBSessionFactory.getDBSession().getCount(DTOTables.TableOf(dto.GetType()), whereSql);
        }

        /// <summary>True when another row has the same values in the fields OPathStr names; a row that a parent's collection holds (a
        /// report solution's columns) is unique among its parent's rows.</summary>
        public bool CheckUnqueForCreate(DTO dto, OqlCommand oql)
        {
            return CountSame(dto, oql, false) > 0;
        }

        /// <summary>True when a row other than the DTO's own has the same values in the fields OPathStr names.</summary>
        public bool CheckUnqueForUpdate(DTO dto, OqlCommand oql)
        {
            return CountSame(dto, oql, true) > 0;
        }

        /// <summary>True when a row of another table points at the DTO (the references DTOTables knows); epn names that table.</summary>
        public bool CheckRef(out string epn, DTO dto)
        {
            epn = null;
            foreach (KeyValuePair<string, string> reference in DTOTables.ReferencesTo(DTOTables.TableOf(dto.GetType())))
            {
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("id", KeyValue(dto.ID));
                if (Convert.ToInt32(session.findValue("select count(*) from " + reference.Key + " where " + reference.Value + "=@id")) > 0)
                {
                    epn = reference.Key;
                    return true;
                }
            }
            return false;
        }

        private int CountSame(DTO dto, OqlCommand oql, bool exceptSelf)
        {
            DBSession session = DBSessionFactory.getDBSession();
            var where = new List<string>();
            int n = 0;
            foreach (string field in (oql.OPathStr ?? "").Split(',').Select(f => f.Trim()).Where(f => f.Length > 0))
            {
                object value = FieldValue(dto, field);
                if (value == null)
                {
                    where.Add(field + " is null");
                    continue;
                }
                session.addParamenter("u" + n, ColumnValue(value));
                where.Add(field + "=@u" + n++);
            }
            string parentKey = DTOTables.ParentKey(dto.GetType());
            if (parentKey != null)
            {
                object parent = dto.GetFieldValue(parentKey);
                if (parent != null)
                    session.addParamenter("parent", KeyValue(parent));
                where.Add(parent == null ? parentKey + " is null" : parentKey + "=@parent");
            }
            if (exceptSelf && dto.ID != null)
            {
                session.addParamenter("self", KeyValue(dto.ID));
                where.Add("id<>@self");
            }
            if (!string.IsNullOrEmpty(oql.WhereOql))
                where.Add("(" + oql.WhereOql + ")");
            return session.getCount(DTOTables.TableOf(dto.GetType()), string.Join(" and ", where));
        }

        /// <summary>The field's value; an empty "id" + name field (IdMenu) gives the reference the DTO holds under that name (Menu), an empty
        /// name + "id" field (CategoryTreeID) the one it holds under that name + "DTO" (CategoryTreeDTO), which is stored as its id.</summary>
        internal static object FieldValue(DTO dto, string field)
        {
            return dto.GetFieldValue(field) ?? (field.StartsWith("id", StringComparison.OrdinalIgnoreCase) ? dto.GetFieldValue(field.Substring(2)) as DTO
                : field.EndsWith("id", StringComparison.OrdinalIgnoreCase) ? dto.GetFieldValue(field.Substring(0, field.Length - 2) + "DTO") as DTO : null);
        }

        private void Save(DTO dto, bool children)
        {
            switch (dto.Status)
            {
                case DTOStatus.New:
                    Insert(dto);
                    break;
                case DTOStatus.Modified:
                    Update(dto);
                    break;
                case DTOStatus.Deleted:
                    if (children)
                        DeleteChildren(dto);
                    Delete(dto);
                    return;
            }
            if (children)
            {
                foreach (KeyValuePair<PropertyInfo, IList> child in Children(dto))
                {
                    string key = DTOTables.ChildKey(dto.GetType(), child.Key.Name);
                    foreach (DTO item in child.Value.OfType<DTO>().ToList())
                    {
                        if (key != null && item.Status == DTOStatus.New)
                            item.SetFieldValue(key, dto.ID);
                        Save(item, true);
                    }
                }
            }
        }

        private void DeleteChildren(DTO dto)
        {
            foreach (KeyValuePair<PropertyInfo, IList> child in Children(dto))
            {
                string key = DTOTables.ChildKey(dto.GetType(), child.Key.Name);
                Type itemType = DTOTables.ItemType(child.Key.PropertyType);
                if (key == null || itemType == null)
                    continue;
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("id", KeyValue(dto.ID));
                session.executeNonQuery("delete from " + DTOTables.TableOf(itemType) + " where " + key + "=@id");
            }
        }

        private void Insert(DTO dto)
        {
            if (dto.ID == null || dto.ID.ToString().Length == 0)
                dto.ID = ObjectID.NewObjectID().ToString();
            DBSession session = DBSessionFactory.getDBSession();
            session.executeNonQuery(NewDTOSqlHelper.getCreateString(session, dto, null, new OqlCommand()));
            Loaded(dto);
        }

        internal static IEnumerable<KeyValuePair<PropertyInfo, IList>> Children(DTO dto)
        {
            foreach (PropertyInfo property in dto.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length == 0 && DTOTables.ItemType(property.PropertyType) != null)
                {
                    IList list = property.GetValue(dto, null) as IList;
                    if (list != null)
                        yield return new KeyValuePair<PropertyInfo, IList>(property, list);
                }
            }
        }

        /// <summary>The DTO of that type with that id, with its child collections down to the level (1: itself only).</summary>
        internal static DTO FindById(Type type, object id, int level)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", KeyValue(id));
            // an id compares as SQL Server compares it, whatever its case (a Guid's text is lower case, shipped ids may be upper case)
            DataTable table = session.findDataTable("select * from " + DTOTables.TableOf(type) + " where lower(id)=lower(@id)");
            return table.Rows.Count == 0 ? null : Fill(type, table.Rows[0], level);
        }

        internal static IList Find(Type type, string selectFields, string whereOql, int level)
        {
            IList result = new ArrayList();
            foreach (DataRow row in Table(type, selectFields, whereOql).Rows)
                result.Add(Fill(type, row, level));
            return result;
        }

        internal static DataTable Table(Type type, string selectFields, string whereOql)
        {
            DBSession session = DBSessionFactory.getDBSession();
            string table = DTOTables.TableOf(type);
            Func<object, string> parameter = Parameters(session);
            return session.findDataTable("select " + Select(Fields(parameter, type, table, selectFields)) + " from " + table + Where(Fields(parameter, type, table, whereOql)));
        }

        /// <summary>The condition over the type's row aliased as its name (StoreDTO), each path through a reference or an enumeration item
        /// (StoreDTO.BranchDistributionWay.ID) made SQL as in a query; its own fields (StoreDTO.Code) stay.</summary>
        internal static string References(DBSession session, Type type, string oql)
        {
            Func<object, string> parameter = Parameters(session);
            return oql == null ? null : System.Text.RegularExpressions.Regex.Replace(oql, Quoted + @"|\b" + type.Name + @"(\.\w+){2,}",
                m => m.Value.StartsWith("'") ? m.Value : Field(parameter, type, type.Name, m.Value.Split('.').Skip(1).ToArray(), 0) ?? m.Value);
        }

        /// <summary>A value between quotes ('Store.North', with '' inside): data, which no path is read in.</summary>
        private const string Quoted = @"'(?:[^']|'')*'";

        /// <summary>A query's values as the session's parameters (@oql0, @oql1, ...).</summary>
        private static Func<object, string> Parameters(DBSession session)
        {
            int n = 0;
            return value => { session.addParamenter("oql" + n, value); return "@oql" + n++; };
        }

        /// <summary>OQL names the entity's own fields "&lt;DTO name&gt;.&lt;field&gt;" (MenuInfoDTO.SupMenuID): the table's columns; a field
        /// of a reference (BusOperationMainDTO.Menu.Code, RefSetDTO.CategoryDataDTO.Package.ID) is that field of the row the reference's
        /// id column names (null where the table keeps no id of it); a path may also start at the reference (ReportSolution's ReportTemplate.id).</summary>
        private static string Fields(Func<object, string> parameter, Type type, string table, string oql)
        {
            return oql == null ? null : System.Text.RegularExpressions.Regex.Replace(oql, Quoted + @"|\b(\w+)\.(\w+(\.\w+)*)", m => !m.Groups[1].Success ? m.Value : m.Groups[1].Value == type.Name
                ? Field(parameter, type, table, m.Groups[2].Value.Split('.'), 0) ?? m.Groups[2].Value : Field(parameter, type, table, m.Value.Split('.'), 0) ?? m.Value);
        }

        /// <summary>The SQL of the path's field of the type's row (the outer row; the row a reference names is aliased rN at depth N), null
        /// for a name the type has no such property of. An enumeration item property with no column of its own is the item whose code is kept
        /// in the field its entity's metadata (eap_dtoproperty) gives, of the enumeration given there (RefSetDTO.DisplayTypeEnum).</summary>
        private static string Field(Func<object, string> parameter, Type type, string outer, string[] path, int depth)
        {
            if (path.Length == 1)
                return depth == 0 ? path[0] : outer + "." + path[0];
            PropertyInfo property = type.GetProperty(path[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            string alias = "r" + (depth + 1);
            // an enumeration item property with a column of its own keeps the item's id there (StoreDTO.BranchDistributionWay.ID)
            if (property != null && property.PropertyType == typeof(EnumItem) && path.Length == 2 && path[1].ToLowerInvariant() == "id" && DTOTables.Columns(type).Any(c => c.Key == property.Name.ToLowerInvariant()))
                return outer + "." + property.Name.ToLowerInvariant();
            if (property != null && property.PropertyType == typeof(EnumItem) && path.Length == 2)
            {
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("dto", type.Name);
                session.addParamenter("property", property.Name);
                DataTable field = session.findDataTable("select p.fieldname, p.idenum from eap_dtoproperty p join eap_dto d on d.id = p.iddto where d.name = @dto and p.name = @property");
                return field.Rows.Count == 0 ? null : "(select " + alias + "." + path[1] + " from eap_enumitem " + alias + " where " + alias + ".idenum = "
                    + parameter(field.Rows[0]["idenum"].ToString()) + " and " + alias + ".code = cast(" + outer + "." + field.Rows[0]["fieldname"] + " as varchar))";
            }
            string table = property == null ? null : DTOTables.TableOfName(property.PropertyType.Name);
            string inner = table == null ? null : Field(parameter, property.PropertyType, alias, path.Skip(1).ToArray(), depth + 1);
            if (inner == null)
                return null;
            // the reference's id column: "id" + its name (IdMenu), without its "DTO" (IDPackage), that name + "id" (CategoryDataID), or "id" + its
            // table (Ideap_reporttemplate)
            string bare = property.Name.EndsWith("DTO") ? property.Name.Substring(0, property.Name.Length - 3) : property.Name;
            string key = new[] { "id" + property.Name, "id" + bare, bare + "id", "id" + table }.Select(k => k.ToLowerInvariant()).FirstOrDefault(k => DTOTables.Columns(type).Any(c => c.Key == k));
            return key == null ? "null" : "(select " + inner + " from " + table + " " + alias + " where lower(" + alias + ".id) = lower(" + outer + "." + key + "))";
        }

        internal static string Select(string selectFields)
        {
            // the OQL's own object is "this" (top 1 this.*)
            return string.IsNullOrEmpty(selectFields) || selectFields.Trim().Length == 0 ? "*" : selectFields.Replace("this.", "");
        }

        internal static string Where(string whereOql)
        {
            return string.IsNullOrEmpty(whereOql) || whereOql.Trim().Length == 0 ? "" : " where " + whereOql;
        }

        /// <summary>A DTO of the type filled from the row (the columns it has), then its children to the level.</summary>
        internal static DTO Fill(Type type, DataRow row, int level)
        {
            DTO dto = (DTO)Activator.CreateInstance(type);
            dto.RecordChange = false;
            foreach (DataColumn column in row.Table.Columns)
            {
                PropertyInfo property = type.GetProperty(column.ColumnName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0 && DTOTables.IsScalar(property.PropertyType))
                    property.SetValue(dto, PropertyValue(row[column], property.PropertyType), null);
                else if (property != null && property.CanWrite && property.PropertyType == typeof(EnumItem) && row[column] != DBNull.Value)
                    property.SetValue(dto, EnumItemOf(row[column].ToString()), null);
            }
            if (level > 1)
            {
                // a reference to another DTO, kept by its id in the column "id" + the property's name (IDPackage -> Package), or that name
                // without its "DTO" (IdEnum -> EnumDTO)
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    string key = "id" + property.Name;
                    if (!row.Table.Columns.Contains(key) && key.EndsWith("DTO"))
                        key = key.Substring(0, key.Length - 3);
                    if (!property.CanWrite || !typeof(DTO).IsAssignableFrom(property.PropertyType) || DTOTables.TableOfName(property.PropertyType.Name) == null
                        || !row.Table.Columns.Contains(key) || row[key] == DBNull.Value)
                        continue;
                    property.SetValue(dto, FindById(property.PropertyType, row[key], 1), null);
                }
            }
            if (level > 1 && dto.ID != null)
            {
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    Type itemType = DTOTables.ItemType(property.PropertyType);
                    string key = itemType == null ? null : DTOTables.ChildKey(type, property.Name);
                    if (key == null)
                        continue;
                    IList list = property.GetValue(dto, null) as IList;
                    if (list == null && property.CanWrite)
                        property.SetValue(dto, list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType)), null);
                    DBSession session = DBSessionFactory.getDBSession();
                    session.addParamenter("id", KeyValue(dto.ID));
                    foreach (DataRow childRow in session.findDataTable("select * from " + DTOTables.TableOf(itemType) + " where " + key + "=@id").Rows)
                        list.Add(Fill(itemType, childRow, level - 1));
                }
            }
            Loaded(dto);
            return dto;
        }

        /// <summary>As read from or written to the table: nothing left to save.</summary>
        internal static void Loaded(DTO dto)
        {
            dto.Status = DTOStatus.Unchanged;
            dto.ChangedProperty.Clear();
            dto.RecordChange = true;
        }

        internal static object PropertyValue(object value, Type type)
        {
            if (value == null || value == DBNull.Value)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(object))
                return value is Guid ? value.ToString() : value;
            if (target.IsEnum)
                return Enum.ToObject(target, Convert.ToInt32(value));
            if (target == typeof(Guid))
                return value is Guid ? value : new Guid(value.ToString());
            if (target == typeof(string))
                return value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") : value.ToString();
            return Convert.ChangeType(value, target);
        }

        /// <summary>The enumeration item of that id (eap_enumitem), or an item with only the id when there is no such row.</summary>
        private static EnumItem EnumItemOf(string id)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", id);
            DataTable table = session.findDataTable("select id, idenum, code, name from eap_enumitem where upper(id) = upper(@id)");
            if (table.Rows.Count == 0)
                return new EnumItem { Id = id };
            DataRow row = table.Rows[0];
            return new EnumItem { Id = row["id"].ToString(), EnumId = row["idenum"] as string, Code = row["code"] as string, Name = row["name"] as string };
        }

        internal static object ColumnValue(object value)
        {
            if (value == null)
                return DBNull.Value;
            if (value is EnumItem)
                return ((EnumItem)value).Id;
            if (value is DTO)
                return KeyValue(((DTO)value).ID);
            if (value is Guid)
                return value.ToString();
            if (value is Enum)
                return Convert.ToInt32(value);
            return value;
        }

        internal static object KeyValue(object id)
        {
            return id == null ? (object)DBNull.Value : id.ToString();
        }
    }
}
