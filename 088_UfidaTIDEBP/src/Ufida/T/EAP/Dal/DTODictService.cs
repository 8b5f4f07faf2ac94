/*
 * Turns DTO metadata into SQL Server schema: it creates and drops tables, adds, alters and drops
 * columns, and maintains rows of eap_DTORelation. Apart from UpdateTableFieldByDto, each public
 * method takes its own DBSession from DBSessionFactory, begins a transaction, rolls back and
 * rethrows on any exception, and closes the session in finally. Literal values go through
 * escapeSql or getInsertFieldSql, identifiers go through quoteName, and column DDL fragments come
 * from DTOHelp. Table creation is logged with its SQL text in eap_designDTOLog, as are the column
 * changes made by createFieldByDtoProperty and UpdateFieldByDtoProperty. UpdateTableFieldByDto
 * calls the per-property methods in turn, and each of those commits separately.
 */
using System;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Query;

namespace Ufida.T.EAP.Dal
{
    public class DTODictService
    {
        
        #region
        /// <summary>
        /// Refuses a name already present in INFORMATION_SCHEMA.TABLES. It then builds a CREATE
        /// TABLE from every property whose DefineLevel is not System, registers the table in
        /// eap_designtable with flag 0 and logs the statement, all in one transaction.
        /// </summary>
        public void createTableByDto(DTOObjDTO dto)
        {
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                session.beginTransaction();
                int count = 0;
                //检查表名是否重复
                count = session.getCount("INFORMATION_SCHEMA.TABLES", "table_Name='" + escapeSql(dto.TableName) + "'");
                if (count > 0)
                {
                    throw (new System.Exception("相同名称或表名对象已经存在。"));
                }
                // Two texts with the same column list are built: sql_ufida ends with the ON
                // [PRIMARY] filegroup clause and sql_business does not. SqlBranch receives both
                // and decides which one runs.
                string sql_ufida = "CREATE TABLE " + quoteName(dto.TableName) + "(";
            
                foreach (DTOPropertyDTO dpi in dto.DTOPropertyDTOs)
                {
                    // System-level properties have no physical column. Convert.ToByte turns the
                    // enum member into its numeric value so it can be compared with the byte
                    // DefineLevel.
                    if (dpi.DefineLevel != Convert.ToByte(DefineLevel.System))
                        sql_ufida = sql_ufida + DTOHelp.getCreateNewTableColumnStringBy(dpi, false) + ",";
                }
                // Each column fragment is followed by a comma, so cutting the last character
                // removes the trailing one: "CREATE TABLE [T](A int,B int," becomes "CREATE TABLE
                // [T](A int,B int" before the closing parenthesis is added.
                sql_ufida = sql_ufida.Substring(0, sql_ufida.Length - 1) + ") ON [PRIMARY]";
                string sql_business = "CREATE TABLE " + quoteName(dto.TableName) + "(";
                foreach (DTOPropertyDTO dpi in dto.DTOPropertyDTOs)
                {
                    if (dpi.DefineLevel != Convert.ToByte(DefineLevel.System))  sql_business = sql_business + DTOHelp.getCreateNewTableColumnStringBy(dpi, false) + ",";
                }
                sql_business = sql_business.Substring(0, sql_business.Length - 1) + ")";
                session.executeNonQuery(new SqlBranch(sql_ufida, sql_business));
                // DeleteTableByDto only drops tables that have a row here, so this registration is
                // what makes the new table removable later.
                session.executeNonQuery("insert into eap_designtable(id,tablename,flag) values('" +Ufida.T.EAP.Domains. ObjectID.NewObjectID().ToString() +
                          "','" + escapeSql(dto.TableName) + "',0)");
                
                // The logged text is always sql_ufida, whichever variant SqlBranch ran. escapeSql
                // doubles its quotes so the statement fits inside a string literal.
                session.executeNonQuery("insert into eap_designDTOLog(id,idDTO,DtoName,tablename,sqltext,createtime) values('" + Ufida.T.EAP.Domains.ObjectID.NewObjectID().ToString() + "','" + escapeSql(dto.ID) + "','" + escapeSql(dto.Name) +
                         "','" + escapeSql(dto.TableName) + "','" + escapeSql(sql_ufida) + "',getdate())");
                session.commit();
            }
            catch (System.Exception ex)
            {
                // Any failure rolls back whatever this transaction has already run before the
                // exception is rethrown; finally then closes the session.
                session.rollback();
                throw ex;
            }
            finally
            {
                session.close();
            }

        }

        /// <summary>
        /// Deletion is refused while eap_DTORelation has any row naming this DTO as source or
        /// target. Only tables registered in eap_designtable are touched: the physical table is
        /// dropped when the catalog lists it, and the registry row is removed either way. An
        /// unregistered table leaves the method with nothing written.
        /// </summary>
        public void DeleteTableByDto(DTOObjDTO dto)
        {
           
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                session.beginTransaction();
                int count = session.getCount("eap_DTORelation", "idFromDTO='" + escapeSql(dto.ID) + "' or idToDto='" + escapeSql(dto.ID) + "'");
                if (count > 0) throw (new Exception("已经建立此DTO与其它对象的关系，不能删除！"));
                count = session.getCount("eap_designTable", "tablename='" + escapeSql(dto.TableName) + "'");
               
                if (count > 0)
                {
                    // getDataBaseTables returns null when no table matches. Contains then compares
                    // names with the default, case-sensitive string equality, so only an exact
                    // match triggers the DROP.
                    string[] strs = DataSourceHelp.getDataBaseTables("where TABLE_NAME = '" + escapeSql(dto.TableName) + "'");
                    if (strs != null && strs.Contains(dto.TableName))
                    {
                        session.executeNonQuery("drop table " + quoteName(dto.TableName));
                    }
                    session.executeNonQuery("delete from eap_designtable where tablename='" + escapeSql(dto.TableName) + "'");
                   
                }
                session.commit();
            }
            catch (System.Exception ex)
            {
                session.rollback();
                throw ex;
            }
            finally
            {
                session.close();
            }
        }

        /// <summary>
        /// System-level properties get no column, yet the empty transaction is still begun and
        /// committed. Otherwise the ALTER text from DTOHelp runs and is logged in the same
        /// transaction, so a failed log insert rolls back the ALTER as well.
        /// </summary>
        public void createFieldByDtoProperty(DTOObjDTO dto, DTOPropertyDTO dpi)
        {
            DBSession session = DBSessionFactory.getDBSession();
            try
            {            
                session.beginTransaction();
                if (dpi.DefineLevel != Convert.ToByte(DefineLevel.System))
                {
                    string sql_business = DTOHelp.getCreateTableColumnStringBy(dto, dpi, false);
                    session.executeNonQuery(sql_business);
                    session.executeNonQuery("insert into eap_designDTOLog(id,idDTO,DtoName,tablename,sqltext,createtime) values('" + Ufida.T.EAP.Domains.ObjectID.NewObjectID().ToString() + "','" + escapeSql(dto.ID) + "','" + escapeSql(dto.Name) +
                        "','" + escapeSql(dto.TableName) + "','" + escapeSql(sql_business) + "',getdate())");
                }
                session.commit();
            }
            catch (System.Exception ex)
            {
                session.rollback();
                throw ex;
            }
            finally
            {
                session.close();
            }
            
        }
        /// <summary>
        /// Refused while the property appears in any of the three property columns of
        /// eap_DTORelation. For a non-System property whose column really exists, every constraint
        /// recorded on that column is dropped first, because SQL Server will not drop a column that
        /// a constraint still references; then DTOHelp's drop-column text runs. A missing column
        /// means nothing is changed, and nothing here is logged.
        /// </summary>
        public void DeleteFieldByDtoProperty(DTOObjDTO dto,DTOPropertyDTO dpi)
        {
           
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                session.beginTransaction();
                int count = session.getCount("eap_DTORelation", "idProperty='" + escapeSql(dpi.ID) + "' or idFromProperty='" + escapeSql(dpi.ID) + "' or idToProperty='" + escapeSql(dpi.ID) + "'");
                if (count > 0)
                {
                    throw (new System.Exception("属性已经用于关系，请先删除关系！"));
                }


                if (dpi.DefineLevel != Convert.ToByte(DefineLevel.System))
                { 
                DataTable columnInfo = session.TableFieldInfo(dto.TableName);
                bool isExist = false;
                // The scan has no break; the flag simply ends true if any row matches. Matching
                // ignores case, so a FieldName of Amount finds a column named AMOUNT.
                for (int i = 0; i < columnInfo.Rows.Count; i++)
                {
                    DataRow dr = columnInfo.Rows[i];
                    string columnname = (string)dr["columnname"];
                    if (dpi.FieldName.Equals(columnname, StringComparison.CurrentCultureIgnoreCase))
                    {
                        isExist = true;
                    }
                }
                if (isExist)
                {
                    // sysconstraints is joined to syscolumns on table id and column id to keep
                    // only constraints on this column, and sysobjects supplies each constraint's
                    // name. Unlike the query in UpdateFieldByDtoProperty there is no xtype filter,
                    // so constraints of every kind on the column are returned.
                    string sql_default = "select  c.name from sysconstraints a  inner  join syscolumns b  on a.colid=b.colid and a.id=b.id   inner   join   sysobjects   c   on   a.constid=c.id   where   a.id=object_id('" + escapeSql(dto.TableName) + "')  and   b.name='" + escapeSql(dpi.FieldName) + "' ";
                    UFDataTable ufdt = session.search(sql_default);
                    if (ufdt != null && ufdt.Count > 0)
                    {
                        for (int i = 0; i < ufdt.Count; i++)
                        {
                            UFDataRow udr = ufdt[i];
                            // GetValue(0) is c.name, the only selected column. Each name is
                            // bracket-quoted before the DROP CONSTRAINT statement is built.
                            string constrain_name = (string)udr.GetValue(0);
                            string sql2 = "alter   table   " + quoteName(dto.TableName) + "   drop   constraint " + quoteName(constrain_name);
                            session.executeNonQuery(sql2);
                        }
                    }
                    
                    string strColumnString = DTOHelp.getDeleteTableColumnStringBy(dto, dpi);
                    session.executeNonQuery(strColumnString);
                }
             }
                session.commit();
            }
            catch (System.Exception ex)
            {
                session.rollback();
                throw ex;
            }
            finally
            {
                session.close();
            }
        }

        /// <summary>
        /// A switch to Enum is refused when the property is the source or target property of a
        /// relation. For a non-System property, the column's defaults are dropped and the table's
        /// existence is checked. Then the ALTER from DTOHelp runs and is logged, followed by the
        /// new default when one is set. If the column is not found, no ALTER runs and the method
        /// just commits.
        /// </summary>
        public void UpdateFieldByDtoProperty(DTOObjDTO dto, DTOPropertyDTO dpi)
        {
            
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                session.beginTransaction();
             
                int count = 0;
                // Both sides are lower-cased, so Type values such as ENUM or enum also trigger the
                // relation check. The check runs even for System-level properties.
                if (dpi.Type.ToLower() == "Enum".ToLower())
                {
                    count = session.getCount("eap_DTORelation", "idFromProperty='" + escapeSql(dpi.ID) + "' or idToProperty='" + escapeSql(dpi.ID) + "'");
                    if (count > 0){
                    throw (new Exception("此属性为关系依据属性，已经被引用，不能转换到枚举"));
                    }
                }

                if (dpi.DefineLevel != Convert.ToByte(DefineLevel.System))
                { 
                    DataTable columnInfo = session.TableFieldInfo(dto.TableName);
                    bool isExist = false;
                    for (int i = 0; i < columnInfo.Rows.Count; i++)
                    {
                        DataRow dr = columnInfo.Rows[i];
                        string columnname = (string)dr["columnname"];
                        if (dpi.FieldName.Equals(columnname, StringComparison.CurrentCultureIgnoreCase))
                        {
                            isExist = true;
                        }
                    }
                    // The column's default constraint is dropped before the ALTER, because SQL
                    // Server rejects altering a column that is bound to a default. Its other
                    // constraints stay. The new default is re-added below only when DefaultValue is
                    // non-blank, so a blank value leaves the column with no default.
                    if (isExist)
                    {
                       //先删除缺省值
                        bool is_has_default = false;
                        //删除字段的defalut约束
                        string sql_default = "select  c.name from sysconstraints a  inner  join syscolumns b  on a.colid=b.colid and a.id=b.id   inner   join   sysobjects   c   on   a.constid=c.id   where   a.id=object_id('" + escapeSql(dto.TableName) + "')  and   b.name='" + escapeSql(dpi.FieldName) + "' and c.xtype='D' ";
                        UFDataTable ufdt = session.search(sql_default);
                        if (ufdt != null && ufdt.Count > 0)
                        { 
                            for (int i = 0; i < ufdt.Count; i++)
                            { 
                                UFDataRow udr = ufdt[i];
                                string constrain_name = (string)udr.GetValue(0);
                                string sql2 = "alter   table   " + quoteName(dto.TableName) + "   drop   constraint " + quoteName(constrain_name);
                                session.executeNonQuery(sql2);
                            }
                        }
                    }
                    count = 0;
                    // This check runs even when the column was not found, so a missing table
                    // raises an error instead of ending in a silent commit.
                    count = session.getCount("INFORMATION_SCHEMA.TABLES", "table_Name='" + escapeSql(dto.TableName) + "'");
                    if (count < 1)
                    {
                        throw (new System.Exception("表对象不存在，请先生成表。"));
                    }
                    
                    if (isExist)
                    {
                        string strColumnString = DTOHelp.getUpdateTableColumnStringBy(dto, dpi, false);
                        session.executeNonQuery(strColumnString);
                        session.executeNonQuery("insert into eap_designDTOLog(id,idDTO,DtoName,tablename,sqltext,createtime) values('" + Ufida.T.EAP.Domains.ObjectID.NewObjectID().ToString() + "','" + escapeSql(dto.ID) + "','" + escapeSql(dto.Name) +
                            "','" + escapeSql(dto.TableName) + "','" + escapeSql(strColumnString) + "',getdate())");
                        if (dpi.DefaultValue != null && dpi.DefaultValue.Trim().Length > 0)
                        { 
                            // The default is applied as a separate statement after the type change
                            // and is logged on its own, giving two log rows for one property
                            // update.
                            strColumnString = DTOHelp.getUpdateTableColumnDefaultValueStringBy(dto, dpi, false);
                            session.executeNonQuery(strColumnString);
                            session.executeNonQuery("insert into eap_designDTOLog(id,idDTO,DtoName,tablename,sqltext,createtime) values('" + Ufida.T.EAP.Domains.ObjectID.NewObjectID().ToString() + "','" + escapeSql(dto.ID) + "','" + escapeSql(dto.Name) +
                                "','" + escapeSql(dto.TableName) + "','" + escapeSql(strColumnString) + "',getdate())");
                        }
                    }


                }
                session.commit();
            }
            catch (System.Exception ex)
            {
                session.rollback();
                throw ex;
            }
            finally
            {
                session.close();
            }

        }

        /// <summary>
        /// Has no session of its own, so each property change commits in its own transaction. An
        /// exception stops the loop, and properties handled earlier stay applied. Status picks the
        /// action. Modify only reaches the database when ChangedProperty contains one of the
        /// lowercase keys type, fieldlength, defaultvalue or notnull, so a change listing only
        /// other keys does nothing here.
        /// </summary>
        public void UpdateTableFieldByDto(DTOObjDTO dto)
        {
             
            foreach (DTOPropertyDTO dpi in dto.DTOPropertyDTOs)
            {
                if (dpi.DefineLevel != Convert.ToByte(DefineLevel.System))
                {
                    if (dpi.Status == DTOStatus.Create)
                    {
                        createFieldByDtoProperty(dto, dpi);
                    
                    }
                    if (dpi.Status == DTOStatus.Delete)
                    {
                        DeleteFieldByDtoProperty(dto,dpi);
                    }
                    if (dpi.Status == DTOStatus.Modify)
                    {
                        if (dpi.ChangedProperty.Contains("type") || dpi.ChangedProperty.Contains("fieldlength") || dpi.ChangedProperty.Contains("defaultvalue") || dpi.ChangedProperty.Contains("notnull"))
                        {
                            UpdateFieldByDtoProperty(dto,dpi);
                        }

                    }
                }
            }
               
        }
        #endregion

        #region"维护关系"

        /// <summary>
        /// Prepares a value for a single-quoted SQL literal by doubling each quote, e.g. ab'c
        /// becomes ab''c. Null yields an empty string, so the literal becomes '' rather than NULL.
        /// </summary>
        private static string escapeSql(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// Wraps a name in brackets and doubles any closing bracket, e.g. a]b becomes [a]]b]. Null
        /// gives [].
        /// </summary>
        private static string quoteName(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Produces a complete SQL value: the bare keyword null for null, empty or whitespace-only
        /// text, and otherwise the text in single quotes with quotes doubled, e.g. x'y gives
        /// 'x''y'. This is how updateRelation and createNewRelation store blank ids as NULL.
        /// </summary>
        private string getInsertFieldSql(string value)
        {
            if (value == null || value.Trim().Length == 0)
            {
                return "null";
            }else{
                return "'"+value.Replace("'", "''")+"'";
            }
        }

        /// <summary>
        /// Keeps null as null, so createNewRelation can tell an absent lookup result from a found
        /// id.
        /// </summary>
        private string getFieldvalue(object value)
        {
            if (value == null)
            {
                return null;
            }else
                return value.ToString();
        }

        /// <summary>
        /// 建立DTO的属性
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="Name"></param>
        /// <returns></returns>
        private string createDtoProperty(DBSession session,DTOObjDTO dto,string Name)
        {
           // The column is added as a nullable uniqueidentifier before the duplicate check below,
           // in the caller's session and transaction. A duplicate throws, and the caller then
           // rolls back its transaction.
           string sql1 = "alter table " + quoteName(dto.TableName) + " add " + quoteName(Name) + " uniqueidentifier null ";
           session.executeNonQuery(sql1);
           // The new property takes the DTO's current highest sortNo itself, not one more, e.g.
           // existing values 1 to 5 give 5.
           int sortNo = Convert.ToInt32(session.findValue("select max(sortNo) from eap_DTOProperty where iddto='" + escapeSql(dto.ID) + "'"));
            DTOPropertyDTO dpi = new DTOPropertyDTO();
            dpi.ID = ObjectID.NewObjectID();
            dpi.IdDTO = dto.ID;
            dpi.Name = Name;
            dpi.FieldName = Name;
            dpi.Title = Name;
            // Generated properties are fixed as type ID, DefineLevel 0 and length 0; they are
            // nullable, not unique and single-language.
            dpi.Type="ID";
            dpi.DefineLevel=0;
            dpi.FieldLength=0;
            dpi.NotNull=false;
            dpi.Uniquely=false;
            dpi.SupportMutiLanguage = false;
            dpi.SortNo= sortNo;
            // A clash on either the field name or the property name within the same DTO counts as
            // a duplicate.
            int count = session.getCount("eap_dtoproperty", "(fieldname='" + escapeSql(dpi.FieldName) + "' or name='" + escapeSql(dpi.Name) + "') and iddto='" + escapeSql(dpi.IdDTO) + "'");
            if (count > 0)
            {
                throw (new System.Exception("相同名称的属性已经存在。"));
                
            }
            // Strings go through getInsertFieldSql, numbers are inlined, and booleans become 1 or
            // 0. Typeemu and DefineLevelEmu receive fixed id literals.
            string sql2 = "insert into eap_dtoproperty([id],iddto,[name],[title],fieldname,[type],fieldlength,notnull,uniquely,definelevel,sortNo,supportMutiLanguage,Typeemu,DefineLevelEmu) values(" +
                getInsertFieldSql(dpi.ID.ToString()) + "," + getInsertFieldSql(dpi.IdDTO.ToString()) + "," + getInsertFieldSql(dpi.Name) +
                "," + getInsertFieldSql(dpi.Title) + "," + getInsertFieldSql(dpi.FieldName) + "," + getInsertFieldSql(dpi.Type) + "," +
                dpi.FieldLength + "," + (dpi.NotNull ? 1 : 0) + "," + (dpi.Uniquely ? 1 : 0) +
                "," + dpi.DefineLevel + "," + dpi.SortNo + "," + (dpi.SupportMutiLanguage ? 1 : 0) + ",'518E3C9E-BCD2-4CB3-9C0C-AC6326DF7EFB','25443C6C-2517-4F5D-A47F-C8DB0F2265CB')";
           session.executeNonQuery(sql2);
           // Returns the new id as a string so createNewRelation can store it as a relation
           // endpoint.
           return dpi.ID.ToString();
          
        }

        /// <summary>
        /// 生成DTO属性关系
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="dpi"></param>
        public void createNewRelation(DTOObjDTO dto, DTOPropertyDTO dpi)
        {
            
           
            // Only properties of type DTO or DTOCollection create a relation; other types commit
            // an empty transaction. The endpoints are looked up by name: FromProperty on dto and
            // ToProperty on the target DTO. If both exist and a relation between them is already
            // on record, the call is refused. Any endpoint not found is created as a new
            // uniqueidentifier column and property, and then one eap_DTORelation row is inserted
            // with dependency 0.
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                session.beginTransaction();
                if (dpi.Type == "DTO" || dpi.Type == "DTOCollection")
                {

                    // with (nolock) reads without shared locks. top 1 takes a single match if
                    // several properties share the name.
                    string idfromProperty = getFieldvalue(session.findValue("select top 1 id from eap_DTOProperty with (nolock) where idDTO ='" + escapeSql(dto.ID) + "' and  name= '" + escapeSql(dpi.FromProperty) + "'"));

                    string idtoProperty = getFieldvalue(session.findValue("select top 1 id from eap_DTOProperty with (nolock)  where idDTO ='" + escapeSql(dpi.IdToDTO) + "' and  name= '" + escapeSql(dpi.ToProperty) + "'"));
                    if (!string.IsNullOrEmpty(idfromProperty) && !string.IsNullOrEmpty(idtoProperty))
                    {
                        int count = session.getCount("eap_DTORelation", "idFromProperty='" + escapeSql(idfromProperty) + "' and idToProperty='"+escapeSql(idtoProperty)+"'");
                        if (count > 0)
                        {
                            throw (new Exception("已经依据" + dpi.FromProperty + "建立过关系,不能创建关系"));
                        }
                    }
                    // Null, not empty, marks a missing endpoint, because getFieldvalue returns
                    // null only when findValue does.
                    if (idfromProperty == null)
                    {
                        idfromProperty = createDtoProperty(session, dto, dpi.FromProperty);
                    }
                    if (idtoProperty == null)
                    {
                        // The target property is created on dpi.ToDTO's table, while the lookup
                        // above used dpi.IdToDTO, so both are expected to denote the same DTO.
                        idtoProperty = createDtoProperty(session, dpi.ToDTO, dpi.ToProperty);
                        
                    }
                    // relationType is 0 when RelationType equals the literal tested here and 2
                    // otherwise; rows with 2 are the ones GetDtoAndDetailRel counts. idFromDTO
                    // comes from dpi.IdDTO and idProperty from dpi.ID.
                    string insertSqlDTORel = "insert into eap_DTORelation(id,idFromDTO,idToDTO,relationType,idProperty,idFromProperty,idToProperty,dependency) values(" +
                        getInsertFieldSql(Ufida.T.EAP.Domains.ObjectID.NewObjectID().ToString()) + "," + getInsertFieldSql(dpi.IdDTO.ToString()) + "," + getInsertFieldSql(dpi.ToDTO.ID.ToString()) + "," + (dpi.RelationType == "关联关系" ? 0 : 2) + "," + getInsertFieldSql(dpi.ID.ToString()) + "," +
                        getInsertFieldSql(idfromProperty) + "," + getInsertFieldSql(idtoProperty) + ",0)";
                    session.executeNonQuery(insertSqlDTORel);
                }
                session.commit();
                
            }
            catch (System.Exception ex)
            {
                session.rollback();
                throw ex;
            }
            
            finally
            {
                session.close();
            }
            
        }

        /// <summary>
        /// Maps the first eap_DTORelation row for idProperty to a DTORelationDTO. There is no ORDER
        /// BY, so which row comes first among several is up to the server. No match returns null
        /// before commit, and finally still closes the session.
        /// </summary>
        public DTORelationDTO GetRelationByIdProperty(string idProperty)
        {
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                session.beginTransaction();               
                string sql = "select id,idfromdto,idtodto,relationType,idProperty,idFromProperty,idToProperty,dependency from eap_DTORelation where  idProperty ='" + escapeSql(idProperty) + "' ";              
                UFDataTable ufdt = session.search(sql);
                if (ufdt == null || ufdt.Count == 0) return null;
                UFDataRow dr=ufdt[0];
                string id = dr["id"].ToString();
                string idfromdto = dr["idfromdto"].ToString();
                string idtodto = dr["idtodto"].ToString();
                // The unboxing casts need relationtype and dependency to arrive as byte values.
                // Any other stored type throws InvalidCastException, which rolls back and
                // rethrows.
                byte relationType = (byte)dr["relationtype"];
                string idproperty = dr["idproperty"].ToString();
                string idfromProperty = dr["idfromProperty"].ToString();
                string idtoProperty = dr["idtoProperty"].ToString();
                byte dependency = (byte)dr["dependency"];
                DTORelationDTO relationDto = new DTORelationDTO();
                relationDto.ID = id;
                relationDto.IdFromDTO = idfromdto;
                relationDto.IdToDTO = idtodto;
                relationDto.RelationType = relationType;
                relationDto.IdProperty = idproperty;
                relationDto.IdFromProperty = idfromProperty;
                relationDto.IdToProperty = idtoProperty;
                relationDto.Dependency = dependency;
                session.commit();
                return relationDto;
            }
            catch (System.Exception ex)
            {
                session.rollback();
                throw ex;
            }            
            finally
            {
                session.close();
            }
            
            
        }

        /// <summary>
        /// 是否存在主子表关系
        /// </summary>
        /// <param name="idfomdto"></param>
        /// <param name="idtodto"></param>
        /// <returns></returns>
        public bool IsExistRelation(string idfomdto, string idtodto)
        {
            // Returns true when any eap_DTORelation row links idfomdto to idtodto in that
            // direction, whatever its relationType. A link from idtodto to idfomdto does not
            // count.
            bool isExist = false;
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                session.beginTransaction();
                string sql = "select id  from eap_DTORelation where  idfromdto ='" + escapeSql(idfomdto) + "' and  idtodto= '" + escapeSql(idtodto) + "'";
                object o = session.findValue(sql);
                if (o != null) isExist = true;
                session.commit();
            }
            catch (Exception e)
            {
                session.rollback();
                throw e;
            }
            finally
            {
                session.close();
            }
            return isExist;
        }

        /// <summary>
        /// Upserts by Id: an existing row has every column overwritten, and otherwise a new row is
        /// inserted with that Id. relationType is the text of DTOHelper.getDictRelationTypeByType
        /// and dependency is the text 1 or 0, both sent as quoted literals. Blank ids become NULL
        /// through getInsertFieldSql.
        /// </summary>
        public void updateRelation(Ufida.T.EAP.Domains.DTORelation relation)
        {
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                session.beginTransaction();
                int count=session.getCount("eap_DTORelation","id='"+escapeSql(relation.Id)+"'");
                if (count >0){
                    session.executeNonQuery("update eap_DTORelation set idfromDto=" + getInsertFieldSql(relation.IdFromDto) + ",idtoDto=" + getInsertFieldSql(relation.IdToDto) +
                            ",relationType=" + getInsertFieldSql(Ufida.T.EAP.Domains.DTOHelper.getDictRelationTypeByType(relation.RelationType)+"") + ",idProperty=" + getInsertFieldSql(relation.IdProperty) +
                            ",idFromProperty=" + getInsertFieldSql(relation.IdFromProperty) + ",idToProperty=" + getInsertFieldSql(relation.IdToProperty) + ",dependency=" + getInsertFieldSql((relation.Dependency?1:0) + "") +
                            " where id='"+escapeSql(relation.Id)+"'");
                }else{
                    session.executeNonQuery("insert into eap_DTORelation(id,idfromDto,idtodto,relationType,idProperty,idFromProperty,idToProperty,dependency) values (" + getInsertFieldSql(relation.Id) + "," + getInsertFieldSql(relation.IdFromDto) + "," + getInsertFieldSql(relation.IdToDto) +
                    "," + getInsertFieldSql(Ufida.T.EAP.Domains.DTOHelper.getDictRelationTypeByType(relation.RelationType)+"") + "," + getInsertFieldSql(relation.IdProperty) + "," + getInsertFieldSql(relation.IdFromProperty) + "," + getInsertFieldSql(relation.IdToProperty) + "," + getInsertFieldSql((relation.Dependency ? 1 : 0) + "") + ")");
               
                }
                session.commit();
            }
            catch (System.Exception ex)
            {
                session.rollback();
                throw ex;
            }
            finally
            {
                session.close();
            }
            
        }

        /// <summary>
        /// Deletes only relation rows whose source DTO is dpi.IdDTO and whose idProperty is dpi.ID.
        /// Endpoint columns or properties that createNewRelation generated stay in place.
        /// </summary>
        public void deleteRelation(DTOPropertyDTO dpi)
        {
           
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                session.beginTransaction();
                string sql = "delete from eap_DTORelation where idFromDTO='" + escapeSql(dpi.IdDTO) + "' and idProperty ='" + escapeSql(dpi.ID) + "'";
                session.executeNonQuery(sql);
                session.commit();
            }
            catch (System.Exception ex)
            {
                session.rollback();
                throw ex;
            }
            finally
            {
                session.close();
            }
        }
        /// <summary>
        ///  0,待操作,1，成功操作,2：当前DTO为主表,但所指向的DTO不为从表。3：当前DTO为从表，但所指向的DTO不为从表,4、当前DTO为从表，所指向的DTO也为从表
        /// </summary>
        /// <param name="iddto"></param>
        /// <returns></returns>
        public byte GetDtoAndDetailRel(string iddto)
        {
            // Classifies a DTO by its relationType 2 rows: 1 when it is both a source and a
            // target, 2 when only a source, 3 when only a target, and 4 when neither. The initial
            // 0 is never returned when the queries succeed. For example, one row with idFromDTO=A
            // and no row with idToDTO=A gives 2 for A.
            byte returnflag = 0;
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                session.beginTransaction();
                    string sql = "select id from eap_DTORelation where idFromDTO='" + escapeSql(iddto) + "' and  relationType=2 ";
                    System.Collections.IList ilist = session.find(sql);
                    System.Collections.IList ilist1;
                    if (ilist.Count > 0 )//判断当前DTO与从表是否已经建立关系
                    {
                        sql = "select id from eap_DTORelation where idToDTO='" + escapeSql(iddto) + "' and  relationType=2 ";
                        ilist1 = session.find(sql);
                        if (ilist1.Count > 0)//判断从表的DTO是否已经关联了主表，一个从表只能对应一个主表
                        {
                            returnflag = 1;
                        }
                        else
                        {
                            returnflag = 2;
                        }
                    }
                    else
                    {
                        sql = "select id from eap_DTORelation where idToDTO='" + escapeSql(iddto) + "' and  relationType=2 ";
                        ilist1 = session.find(sql);
                        if (ilist1.Count > 0)//判断从表的DTO是否已经关联了主表，一个从表只能对应一个主表
                        {
                            returnflag = 3;
                        }
                        else
                        {
                            returnflag = 4;
                        }
                    }

                
                session.commit();
            }
            catch(System.Exception ex)
            {
                session.rollback();
                throw ex;
            }finally{
                session.close();
            }
            return returnflag;
        }
        #endregion
    }
}
