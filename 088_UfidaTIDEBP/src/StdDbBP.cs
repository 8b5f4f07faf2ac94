/*
 * Compares the rows behind one platform DTO in the session user's current database with those in a
 * standard database configured in an XML file, and writes a SQL script of the differences; it also
 * loads, tests and saves that file's settings. Save tests settings with IsConnSuccess before
 * writing. GetExportDiffMetaSql loads the settings, then runs the delete, insert and update
 * builders in that order. Each builder calls GetTableIds on both databases to gather main, child
 * and grandchild table ids. It emits deletes for ids only in the standard database, inserts for
 * ids only in the current one, and delete-insert pairs for shared ids whose values differ.
 */
using System;
using System.Collections;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.Aop.Encrypt;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Dict;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Aop.Database;
using Ufida.T.EAP.DataStruct;
using System.Collections.Specialized;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.DataStruct.Context;
using DBType = Ufida.T.EAP.Dict.DBType; // both namespaces imported have a DBType: this file means the platform one

namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// Holds no fields: every public call rereads the settings file or opens its own sessions, so
    /// results depend only on the arguments, the file and the databases at the time of the call.
    /// </summary>
    public class StdDbBP : IStdDbService
    {
        // 加载界面
        public Hashtable Load()
        {
            // Returns up to four keys, servername, username, pwd and dbname, taken from the root
            // element's direct children. Any failure is swallowed: a missing file, bad XML, or a
            // repeated element that makes Hashtable.Add throw. Callers then get whatever keys were
            // added before the failure, possibly none, so they must check Count or the keys.
            Hashtable hs = new Hashtable();
            try
            {
                // The settings path is resolved by Constants.getAbsolutePath from a fixed
                // application-relative path; Save uses the same path, so the two always work on
                // one file.
                string fileName = Constants.getAbsolutePath("/App/lanmeria/lanmeria.IDE/config/stddbconfig.xml");

                #region 读取文件
                System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
                StringBuilder sb = new StringBuilder("");
                string temp;
                // The file is read as GB2312 and its lines are joined with no separator, so a line
                // break inside an element's text is lost before LoadXml parses the joined string.
                using (System.IO.StreamReader sr = new System.IO.StreamReader(fileName, System.Text.Encoding.GetEncoding("GB2312")))
                {
                    while ((temp = sr.ReadLine()) != null)
                    {
                        sb.Append(temp);
                    }
                }
                xdoc.LoadXml(sb.ToString());
                sb = null;
                #endregion

                System.Xml.XmlElement rootNode = xdoc.DocumentElement;

                // Only the root's direct children are examined; nested elements with these names
                // are not found.
                System.Xml.XmlNodeList xndl = rootNode.ChildNodes;

                foreach (System.Xml.XmlNode xnd in xndl)
                {
                    switch (xnd.Name)
                    {
                        case "servername":
                            hs.Add("servername", xnd.InnerText);
                            break;
                        case "username":
                            hs.Add("username", xnd.InnerText);
                            break;
                        case "pwd":
                            // Only a non-empty stored password is passed to Decrypto; an empty
                            // element yields an empty pwd rather than a decryption attempt.
                            if (!string.IsNullOrEmpty(xnd.InnerText))
                            {
                                hs.Add("pwd", new EncryptUtils().Decrypto(xnd.InnerText));
                            }
                            else
                            {
                                hs.Add("pwd", xnd.InnerText);
                            }
                            break;
                        case "dbname":
                            hs.Add("dbname", xnd.InnerText);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception)
            { }
            return hs;
        }

        // 保存到配置文件
        public bool Save(Hashtable hs)
        {
            // The table must be non-empty and must pass IsConnSuccess(hs) before anything is
            // written; either failure returns false without touching the file.
            bool result = true;

            if (hs == null || hs.Count == 0)
            {
                return false;
            }

            if (!IsConnSuccess(hs))
            {
                return false;
            }

            try
            {
                string fileName = Constants.getAbsolutePath("/App/lanmeria/lanmeria.IDE/config/stddbconfig.xml");

                #region 写文件
                System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
                StringBuilder sb = new StringBuilder("");
                string temp;
                // The file is reloaded rather than rebuilt, so the root element and any children
                // other than the four known ones keep their content when saved.
                using (System.IO.StreamReader sr = new System.IO.StreamReader(fileName, System.Text.Encoding.GetEncoding("GB2312")))
                {
                    while ((temp = sr.ReadLine()) != null)
                    {
                        sb.Append(temp);
                    }
                }
                xdoc.LoadXml(sb.ToString());
                sb = null;
                #endregion

                System.Xml.XmlElement rootNode = xdoc.DocumentElement;

                System.Xml.XmlNodeList xndl = rootNode.ChildNodes;

                // Only elements that already exist are updated. A key in hs with no matching
                // element is not added, and an element whose key is absent from hs is assigned the
                // result of a null lookup.
                foreach (System.Xml.XmlNode xnd in xndl)
                {
                    switch (xnd.Name)
                    {
                        case "servername":
                            xnd.InnerText = hs["servername"] as string;
                            break;
                        case "username":
                            xnd.InnerText = hs["username"] as string;
                            break;
                        case "pwd":
                            // The password always goes through Encrypto, even when empty, whereas
                            // Load skips decryption for an empty stored value.
                            xnd.InnerText = new EncryptUtils().Encrypto(hs["pwd"] as string);
                            break;
                        case "dbname":
                            xnd.InnerText = hs["dbname"] as string;
                            break;
                        default:
                            break;
                    }
                }

                // Any exception while reading, updating or writing is caught below and reported as
                // false, so a false result does not say which step failed.
                xdoc.Save(fileName);
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        // 获取系统数据库名称集合
        public IList<string> GetDbNameList(Hashtable hs)
        {
            // A null or empty table returns the empty list at once.
            IList<string> dataList = new List<string>();

            if (hs == null || hs.Count == 0)
            {
                return dataList;
            }

            DBType dbType = DBType.SQLServer;
            // The connection goes to the Master database with the supplied server and credentials,
            // not to dbname. There is no catch here, so a connection or query failure reaches the
            // caller.
            DBSession dbSess = DBSessionFactory.getDBSession(dbType, hs["servername"] as string, "Master", hs["username"] as string, hs["pwd"] as string);

            // Every row of Master..SysDatabases is returned, in query order, including system
            // databases.
            UFTable resultTable = dbSess.findTable(" SELECT Name FROM Master..SysDatabases ");
            if (resultTable.DataTable.Rows.Count > 0)
            {
                for (int i = 0; i < resultTable.DataTable.Rows.Count; i++)
                {
                    dataList.Add(resultTable.DataTable.Rows[i][0].ToString());
                }
            }

            return dataList;
        }

        // 测试连接
        public bool IsConnSuccess()
        {
            // Tests the saved settings. Load is called, and an empty result counts as failure.
            // Success means only that getDBSession returned for the configured server, database
            // and credentials without throwing; the session is not used afterwards.
            bool result = true;

            Hashtable hs = Load();

            if (hs.Count > 0)
            {
                DBType dbType = DBType.SQLServer;

                try
                {
                    DBSession dbSess = DBSessionFactory.getDBSession(dbType, hs["servername"] as string, hs["dbname"] as string, hs["username"] as string, hs["pwd"] as string);
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        // 测试连接
        private bool IsConnSuccess(Hashtable hs)
        {
            // Same test as the parameterless overload, but on a caller-supplied table; Save uses
            // it to check settings before writing them. hs must not be null, because Count is read
            // directly.
            bool result = true;

            if (hs.Count > 0)
            {
                DBType dbType = DBType.SQLServer;

                try
                {
                    DBSession dbSess = DBSessionFactory.getDBSession(dbType, hs["servername"] as string, hs["dbname"] as string, hs["username"] as string, hs["pwd"] as string);
                }
                catch (Exception)
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }
        //获取标准库内容项数据库批量导入语句
        public string GetExportDiffMetaSql(string dtoName, string whereSQL)
        {
            // Builds a report for one DTO. It loads the standard database settings and resolves
            // the DTO's main table name through ORM. It then writes a header, the delete section,
            // the insert section, the update section and a footer, each followed by a line break.
            // The section builders each read both databases themselves, so the id sets are
            // gathered three times per report.
            StringBuilder diffsql = new StringBuilder();
            string tableName = ORM.getTableName(dtoName);
            Hashtable hs = Load();
            // If the settings file could not be read, these keys are missing and the header shows
            // empty names, while the section builders still try to connect with null settings.
            string servername = hs["servername"] as string;
            string stdDbName = hs["dbname"] as string;
            diffsql.AppendFormat("----------------------------与服务器[{0}]中标准库[{1}]中预置的[{2}]，其对应的主数据表名[{3}]相比较，差异数据如下：----------------------------", servername, stdDbName, dtoName, tableName);
            diffsql.Append(Environment.NewLine);
            diffsql.Append("----------------------------删除的数据如下：----------------------------");
            diffsql.Append(Environment.NewLine);
            diffsql.Append(GetDeleteDiffMetaSql(dtoName, whereSQL, hs));
            diffsql.Append(Environment.NewLine);
            diffsql.Append("----------------------------插入的数据如下：----------------------------");
            diffsql.Append(Environment.NewLine);
            diffsql.Append(GetInsertDiffMetaSql(dtoName, whereSQL, hs));
            diffsql.Append(Environment.NewLine);
            diffsql.Append("----------------------------修改的数据如下：----------------------------");
            diffsql.Append(Environment.NewLine);
            diffsql.Append(GetUpdateDiffMetaSql(dtoName, whereSQL, hs));
            diffsql.Append(Environment.NewLine);
            diffsql.AppendFormat("----------------------------与服务器[{0}]中标准库[{1}]中预置的[{2}]，其对应的主数据表名[{3}]相比较，结束----------------------------", servername, stdDbName, dtoName, tableName);
            diffsql.Append(Environment.NewLine);
            return diffsql.ToString();
        }
        //获取删除的数据
        private string GetDeleteDiffMetaSql(string dtoName, string whereSQL, Hashtable stddbhs)
        {
            // Builds Delete statements for ids found in a table's standard-database list but not
            // in the current database's list for the same table. The current database is the
            // session user's DataSource; the standard one is reached through the settings table.
            // The statements go grandchild tables first, then child tables, then main tables.
            StringBuilder exportsql = new StringBuilder();
            StringBuilder tableinsql = new StringBuilder();
            StringBuilder sonsql = new StringBuilder();
            StringBuilder grandsonsql = new StringBuilder();

            UserSession session = SessionManager.getSession();
            UserInfo userinfo = (UserInfo)session["UserInfo"];
            // The session must hold a UserInfo under "UserInfo"; its DataSource names the current
            // database passed to GetTableIds.
            string curdbName = userinfo.DataSource;
            //1、解析dto为id
            Dictionary<string, Hashtable> curDTOtableId = GetTableIds(dtoName, whereSQL, curdbName);
            //2、解析dto为id
            Dictionary<string, Hashtable> stdDTOtableId = GetTableIds(dtoName, whereSQL, stddbhs);
            //3、删除多余的孙子表数据
            Hashtable stdgrandsonIds = stdDTOtableId["grandsonids"];
            Hashtable curgrandsonIds = curDTOtableId["grandsonids"];
            StringBuilder sbids = new StringBuilder();
            // For each table, a missing standard list skips the table, and a missing current list
            // marks every standard id as absent. Example: standard ids a, b, c and current ids a,
            // c give "Delete from T where id in ( 'b' ) ;".
            foreach (string exporttablename in stdgrandsonIds.Keys)
            {
                IList<string> idstdList = stdgrandsonIds[exporttablename] as IList<string>;
                IList<string> idcurList = curgrandsonIds[exporttablename] as IList<string>;
                if (idstdList == null)
                {
                    continue;
                }
                foreach (string id in idstdList)
                {
                    string tid = id;
                    if (idcurList != null && idcurList.Contains(tid))
                    { }
                    else
                    {
                        if (sbids.Length > 0)
                        {
                            sbids.Append(",'" + tid + "'");
                        }
                        else
                        {
                            sbids.Append("'" + tid + "'");
                        }
                    }
                }
                if (sbids.Length > 0)
                {
                    // Table names are case-insensitive keys, so a table whose name differs only in
                    // case between the two databases is still paired.
                    exportsql.Append("Delete from " + exporttablename + " where id in ( " + sbids + " ) ;");
                    sbids.Clear();
                    // These lists were built by this method's own GetTableIds calls, so clearing
                    // them affects nothing outside this method.
                    idstdList.Clear();
                    if (idcurList != null)
                        idcurList.Clear();
                }
            }
            //4、删除多余的子表数据
            Hashtable stdsonIds = stdDTOtableId["sonids"];
            Hashtable cursonIds = curDTOtableId["sonids"];
            StringBuilder sbsonids = new StringBuilder();
            // Same comparison for child tables, collected in sonsql so that it follows the
            // grandchild deletes in the output.
            foreach (string exporttablename in stdsonIds.Keys)
            {
                IList<string> idstdList = stdsonIds[exporttablename] as IList<string>;
                IList<string> idcurList = cursonIds[exporttablename] as IList<string>;
                if (idstdList == null)
                {
                    continue;
                }
                foreach (string id in idstdList)
                {
                    string tid = id;
                    if (idcurList != null && idcurList.Contains(tid))
                    { }
                    else
                    {
                        if (sbsonids.Length > 0)
                        {
                            sbsonids.Append(",'" + tid + "'");
                        }
                        else
                        {
                            sbsonids.Append("'" + tid + "'");
                        }
                    }
                }
                if (sbsonids.Length > 0)
                {
                    sonsql.Append("Delete from " + exporttablename + " where id in ( " + sbsonids + " ) ;");
                    sbsonids.Clear();
                    idstdList.Clear();
                    if (idcurList != null)
                        idcurList.Clear();
                }
            }
            //5、删除多余的主表的数据
            Hashtable curIds = curDTOtableId["curids"];
            Hashtable stdcurIds = stdDTOtableId["curids"];
            StringBuilder sb = new StringBuilder();
            // Same comparison for the main table, collected in tableinsql so that it is emitted
            // last.
            foreach (string exporttablename in stdcurIds.Keys)
            {
                IList<string> idstdList = stdcurIds[exporttablename] as IList<string>;
                IList<string> idcurList = curIds[exporttablename] as IList<string>;
                if (idstdList == null)
                {
                    continue;
                }
                foreach (string id in idstdList)
                {
                    string tid = id;
                    if (idcurList != null && idcurList.Contains(tid))
                    { }
                    else
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(",'" + tid + "'");
                        }
                        else
                        {
                            sb.Append("'" + tid + "'");
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    tableinsql.Append("Delete from " + exporttablename + " where id in ( " + sb + " ) ;");
                    sbsonids.Clear();
                    idstdList.Clear();
                    if (idcurList != null)
                        idcurList.Clear();
                }
            }
            //解析SQL，将差异形成SQL语句

            exportsql.Append(grandsonsql);
            // Final order: grandchild deletes already written into exportsql, then child deletes,
            // then main-table deletes.
            exportsql.Append(sonsql);
            exportsql.Append(tableinsql);
            return exportsql.ToString();
        }
        //获取插入的数据
        private string GetInsertDiffMetaSql(string dtoName, string whereSQL, Hashtable stddbhs)
        {
            // Mirror of the delete builder with the roles swapped. It walks the current database's
            // tables and keeps ids the standard database lacks. Those ids go to GetExportSQL as an
            // "id in (...)" filter, and it returns a Delete with the same filter followed by one
            // insert per row read.
            StringBuilder exportsql = new StringBuilder();
            StringBuilder tableinsql = new StringBuilder();
            StringBuilder sonsql = new StringBuilder();
            StringBuilder grandsonsql = new StringBuilder();

            UserSession session = SessionManager.getSession();
            UserInfo userinfo = (UserInfo)session["UserInfo"];
            string curdbName = userinfo.DataSource;
            //1、解析dto为id
            Dictionary<string, Hashtable> curDTOtableId = GetTableIds(dtoName, whereSQL, curdbName);
            //2、解析dto为id
            Dictionary<string, Hashtable> stdDTOtableId = GetTableIds(dtoName, whereSQL, stddbhs);
            //3、插入多余的主表数据
            Hashtable stdIds = stdDTOtableId["curids"];
            Hashtable curIds = curDTOtableId["curids"];
            StringBuilder sbids = new StringBuilder();
            // Example: current ids a, b and standard ids a give the filter " id in ('b') ".
            // GetExportSQL then emits "Delete from T where  id in ('b')" plus the insert for row
            // b. A table absent from the standard side contributes all its current ids.
            foreach (string exporttablename in curIds.Keys)
            {
                IList<string> idstdList = stdIds[exporttablename] as IList<string>;
                IList<string> idcurList = curIds[exporttablename] as IList<string>;
                if (idcurList == null)
                {
                    continue;
                }
                foreach (string id in idcurList)
                {
                    string tid = id;
                    if (idstdList != null && idstdList.Contains(tid))
                    { }
                    else
                    {
                        if (sbids.Length > 0)
                        {
                            sbids.Append(",'" + tid + "'");
                        }
                        else
                        {
                            sbids.Append("'" + tid + "'");
                        }
                    }
                }
                if (sbids.Length > 0)
                {
                    string sqlwhere = " id in (" + sbids + ") ";
                    // GetExportSQL reads the row contents through its own default session, not
                    // through either session used to collect the ids.
                    tableinsql.Append(GetExportSQL(exporttablename, sqlwhere));
                    sbids.Clear();
                    if (idstdList != null)
                        idstdList.Clear();
                    if (idcurList != null)
                        idcurList.Clear();
                }
            }
            //4、插入多余的子表数据
            Hashtable stdsonIds = stdDTOtableId["sonids"];
            // Same steps for child tables; their statements go to sonsql.
            Hashtable cursonIds = curDTOtableId["sonids"];
            StringBuilder sbsonids = new StringBuilder();
            foreach (string exporttablename in cursonIds.Keys)
            {
                IList<string> idstdList = stdsonIds[exporttablename] as IList<string>;
                IList<string> idcurList = cursonIds[exporttablename] as IList<string>;
                if (idcurList == null)
                {
                    continue;
                }
                foreach (string id in idcurList)
                {
                    string tid = id;
                    if (idstdList != null && idstdList.Contains(tid))
                    { }
                    else
                    {
                        if (sbsonids.Length > 0)
                        {
                            sbsonids.Append(",'" + tid + "'");
                        }
                        else
                        {
                            sbsonids.Append("'" + tid + "'");
                        }
                    }
                }
                if (sbsonids.Length > 0)
                {
                    string sqlwhere = " id in (" + sbsonids + ") ";
                    sonsql.Append(GetExportSQL(exporttablename, sqlwhere));
                    sbsonids.Clear();
                    if (idstdList != null)
                        idstdList.Clear();
                    if (idcurList != null)
                        idcurList.Clear();
                }
            }
            //5、插入多余的孙子表数据
            Hashtable grandsonIds = curDTOtableId["grandsonids"];
            // Same steps for grandchild tables; their statements go to grandsonsql.
            Hashtable stdgrandIds = stdDTOtableId["grandsonids"];
            StringBuilder sb = new StringBuilder();
            foreach (string exporttablename in grandsonIds.Keys)
            {
                IList<string> idstdList = stdgrandIds[exporttablename] as IList<string>;
                IList<string> idcurList = grandsonIds[exporttablename] as IList<string>;
                if (idcurList == null)
                {
                    continue;
                }
                foreach (string id in idcurList)
                {
                    string tid = id;
                    if (idstdList != null && idstdList.Contains(tid))
                    { }
                    else
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append(",'" + tid + "'");
                        }
                        else
                        {
                            sb.Append("'" + tid + "'");
                        }
                    }
                }
                if (sb.Length > 0)
                {
                    string sqlwhere = " id in (" + sb + ") ";
                    grandsonsql.Append(GetExportSQL(exporttablename, sqlwhere));
                    sb.Clear();
                    if (idstdList != null)
                        idstdList.Clear();
                    if (idcurList != null)
                        idcurList.Clear();
                }
            }
            //解析SQL，将差异形成SQL语句
            exportsql.Append(grandsonsql);
            exportsql.Append(sonsql);
            exportsql.Append(tableinsql);

            return exportsql.ToString();
        }
        //获取修改的数据
        private string GetUpdateDiffMetaSql(string dtoName, string whereSQL, Hashtable stddbhs)
        {
            // For every main, child and grandchild table of the current database, passes both id
            // lists to GetUpdateDiffSQLByTableName, which handles ids present on both sides.
            // Output order here is main, child, then grandchild tables.
            StringBuilder exportsql = new StringBuilder();
            StringBuilder tableupdatetsql = new StringBuilder();
            StringBuilder sonsql = new StringBuilder();
            StringBuilder grandsonsql = new StringBuilder();

            UserSession session = SessionManager.getSession();
            UserInfo userinfo = (UserInfo)session["UserInfo"];
            string curdbName = userinfo.DataSource;
            //1、解析dto为id
            Dictionary<string, Hashtable> curDTOtableId = GetTableIds(dtoName, whereSQL, curdbName);
            //2、解析dto为id
            Dictionary<string, Hashtable> stdDTOtableId = GetTableIds(dtoName, whereSQL, stddbhs);

            Hashtable stdIds = stdDTOtableId["curids"];
            Hashtable curIds = curDTOtableId["curids"];
            StringBuilder sbids = new StringBuilder();
            IList<string> tids = new List<string>();
            // A table missing on the standard side yields a null list, and
            // GetUpdateDiffSQLByTableName then returns an empty string for that table.
            foreach (string exporttablename in curIds.Keys)//主表的修改sql
            {
                IList<string> idstdList = stdIds[exporttablename] as IList<string>;
                IList<string> idcurList = curIds[exporttablename] as IList<string>;
                // Only tables listed for the current database are visited; a table present only in
                // the standard database produces no update statements.
                tableupdatetsql.Append(GetUpdateDiffSQLByTableName(stddbhs, curdbName, exporttablename, idstdList, idcurList));
                if (idstdList != null)
                    idstdList.Clear();
                if (idcurList != null)
                    idcurList.Clear();
            }
            Hashtable stdsonIds = stdDTOtableId["sonids"];
            Hashtable cursonIds = curDTOtableId["sonids"];
            StringBuilder sbsonids = new StringBuilder();
            foreach (string exporttablename in cursonIds.Keys)//子表的修改sql
            {
                IList<string> idstdList = stdsonIds[exporttablename] as IList<string>;
                IList<string> idcurList = cursonIds[exporttablename] as IList<string>;
                sonsql.Append(GetUpdateDiffSQLByTableName(stddbhs, curdbName, exporttablename, idstdList, idcurList));
                if (idstdList != null)
                    idstdList.Clear();
                if (idcurList != null)
                    idcurList.Clear();
            }
            Hashtable stdgrandsonIds = stdDTOtableId["grandsonids"];
            Hashtable curgrandsonIds = curDTOtableId["grandsonids"];
            StringBuilder sbgrandsonids = new StringBuilder();
            foreach (string exporttablename in curgrandsonIds.Keys)//孙子表的修改sql
            {
                IList<string> idstdList = stdgrandsonIds[exporttablename] as IList<string>;
                IList<string> idcurList = curgrandsonIds[exporttablename] as IList<string>;
                grandsonsql.Append(GetUpdateDiffSQLByTableName(stddbhs, curdbName, exporttablename, idstdList, idcurList));
                if (idstdList != null)
                    idstdList.Clear();
                if (idcurList != null)
                    idcurList.Clear();
            }
            //解析SQL，将差异形成SQL语句

            exportsql.Append(tableupdatetsql);
            exportsql.Append(sonsql);
            exportsql.Append(grandsonsql);
            return exportsql.ToString();
        }
        //获取修改的数据
        private string GetUpdateDiffSQLByTableName(Hashtable stddbhs, string dbName, string tablename, IList<string> stdlist, IList<string> curlist)
        {
            // Collects the ids found in both lists, loads the matching rows from both databases,
            // and compares each row's value string. Each row whose strings differ produces a
            // delete by id followed by an insert built from the row values read through dbName. If
            // either list is null, the result is empty.
            StringBuilder temp = new StringBuilder();
            StringBuilder sbids = new StringBuilder();
            IList<string> tids = new List<string>();
            if (curlist == null || stdlist == null)
            {
                return string.Empty;
            }
            foreach (string id in curlist)
            {
                string tid = id;
                // GetIdListBytableName lowercased every id, so Contains matches ids that differ
                // only in letter case between the databases; tids keeps each shared id once.
                if (stdlist.Contains(tid))
                {
                    if (!tids.Contains(tid.ToLower()))
                    {
                        tids.Add(tid.ToLower());
                        if (sbids.Length > 0)
                        {
                            sbids.Append(",'" + tid + "'");
                        }
                        else
                        {
                            sbids.Append("'" + tid + "'");
                        }
                    }
                }
            }
            if (sbids.Length > 0)
            {
                // The filter lists the shared ids, so both reads return only rows that exist on
                // both sides.
                string sqlwhere = " id in (" + sbids + ") ";
                Dictionary<string, Hashtable> stdcolvaluedic = new Dictionary<string, Hashtable>();
                Dictionary<string, Hashtable> stdcurcolvaluedic = new Dictionary<string, Hashtable>();
                Dictionary<string, Hashtable> curcolvaluedic = new Dictionary<string, Hashtable>();
                Dictionary<string, Hashtable> curcurcolvaluedic = new Dictionary<string, Hashtable>();
                // The first call reads through dbName and the second through the standard
                // settings. Each returns one entry, keyed by its bracketed column list, that maps
                // ids to value strings. Its out dictionary holds the updated, updatedby and
                // createdtime values separately.
                stdcolvaluedic = GetColumnNameValuesByTableName(tablename, dbName, out curcolvaluedic, sqlwhere);
                stdcurcolvaluedic = GetColumnNameValuesByTableName(tablename, stddbhs, out curcurcolvaluedic, sqlwhere);
                string stdcurviewname0 = string.Empty;
                string stdcurviewname = string.Empty;
                string stdcurviewcolname = string.Empty;
                string stdcurviewcolvalue = string.Empty;
                // Each dictionary holds at most one key, so these loops only take that key. The
                // string stays empty when a dictionary is empty.
                foreach (string curviewname in stdcolvaluedic.Keys)
                {
                    stdcurviewname0 = curviewname;
                    break;
                }
                foreach (string curviewname in stdcurcolvaluedic.Keys)
                {
                    stdcurviewname = curviewname;
                    break;
                }
                foreach (string curcolumname in curcolvaluedic.Keys)
                {
                    stdcurviewcolname = curcolumname;
                    break;
                }
                foreach (string curviewcolvalue in curcurcolvaluedic.Keys)
                {
                    stdcurviewcolvalue = curviewcolvalue;
                    break;
                }


                // Rows are compared only when both databases yield the same column list, ignoring
                // case. If the tables' columns differ, nothing is emitted for this table.
                if (string.Compare(stdcurviewname0, stdcurviewname, true) == 0)
                {
                    Hashtable stdcolumnvalues = stdcolvaluedic[stdcurviewname0];
                    Hashtable stdcurcolumnvalues = stdcurcolvaluedic[stdcurviewname];
                    Hashtable stdcurcolvalues = null;
                    if (!string.IsNullOrEmpty(stdcurviewcolname))
                    {
                        // The system-column values come from the dbName side, the same side as the
                        // inserted values.
                        stdcurcolvalues = curcolvaluedic[stdcurviewcolname];
                    }

                    foreach (string id in stdcolumnvalues.Keys)
                    {
                        string tempid = id;
                        string stdcolvalue = stdcolumnvalues[tempid] as string;
                        string stdcurcolvalue = stdcurcolumnvalues[tempid] as string;
                        string curcolvalue = stdcurcolvalues != null ? stdcurcolvalues[tempid] as string : string.Empty;
                        // A row counts as changed only when both value strings are non-empty and
                        // differ by ordinal comparison. Example: id k1 read through dbName as
                        // "'A01','Cash'" and from the standard database as "'A01','Bank'" yields a
                        // delete of k1 and an insert of "'A01','Cash'" plus k1's system-column
                        // values.
                        if (!string.IsNullOrEmpty(stdcolvalue) && !string.IsNullOrEmpty(stdcurcolvalue))
                        {
                            if (stdcolvalue != stdcurcolvalue)
                            {
                                string delsql = Environment.NewLine + " delete from " + tablename + " where  id ='" + tempid + "'";
                                // The system column list and values are prefixed with a comma only
                                // when present, so a table without updated, updatedby or
                                // createdtime gets an insert over the compared columns alone.
                                string viewcolname = string.IsNullOrEmpty(stdcurviewcolname) ? stdcurviewcolname : "," + stdcurviewcolname;
                                string viewcolvalue = string.IsNullOrEmpty(curcolvalue) ? curcolvalue : "," + curcolvalue;
                                string insertsql = Environment.NewLine + " insert into " + tablename + "(" + stdcurviewname0 + viewcolname + ")"
                                                   + Environment.NewLine + "            values (" + stdcolvalue + viewcolvalue + ") ";
                                temp.Append(delsql);
                                temp.Append(insertsql);
                            }
                        }
                    }
                }
            }
            return temp.ToString();
        }
        //取出指定的标准库的表对应的列名和列值
        private Dictionary<string, Hashtable> GetColumnNameValuesByTableName(string exporttablename, string curDBName, Hashtable stddbhs, out Dictionary<string, Hashtable> cursyscolvaldic, string sqlwhere = "")
        {
            //加载外部数据库
            DBSession udsSess = GetDbSession(curDBName, stddbhs);
            // Reads every row matching sqlwhere from one table. It returns a single-entry
            // dictionary whose key is the bracketed, lowercased list of compared columns and whose
            // value maps each lowercased id to that row's values as one SQL literal list. Columns
            // updated, updatedby and createdtime are left out of that list and returned through
            // cursyscolvaldic in the same shape. The session comes from GetDbSession, so one of
            // curDBName and stddbhs must be given.
            StringBuilder sb = new StringBuilder();
            Dictionary<string, Hashtable> valitem = new Dictionary<string, Hashtable>();
            UFTable stdtable = new UFTable();
            StringBuilder bufferKeyIdcol = new StringBuilder();

            #region 

            //得到表的自增列名
            sb.Clear();
            bufferKeyIdcol.Clear();

            sb.Append(" select column_name from information_schema.columns  ");
            // Looks up the table's identity column through INFORMATION_SCHEMA and COLUMNPROPERTY.
            // An empty name means there is none, and the next query's "<> ''" filter then excludes
            // nothing.
            sb.AppendFormat("  where table_name= '{0}' and  columnproperty(object_id('{0}'),column_name,'isidentity')=1  ", exporttablename);
            stdtable = udsSess.findTable(sb.ToString());//预置库中的信息
            String keyIdColumnName = "";
            if (stdtable.DataTable.Rows.Count > 0)
            {
                keyIdColumnName = stdtable.DataTable.Rows[0]["COLUMN_NAME"].ToString();
            }
            //得到内容项表的列名和列属性 table_name，column_name,data_type,is_nullable,is_identity       
            sb.Clear();
            sb.Append(" select syscolumns.name as columname,systypes.name as typename,syscolumns.isnullable,syscolumns.length from syscolumns, systypes  ");
            // Lists the remaining columns except timestamp ones, sorted by name. Both databases
            // therefore produce the same column order, and their value strings can be compared as
            // whole strings.
            sb.AppendFormat(" where syscolumns.xusertype = systypes.xusertype and syscolumns.id = object_id('{0}') and syscolumns.name <> '{1}' and systypes.name <> 'timestamp'  order by  syscolumns.name asc ", exporttablename, keyIdColumnName);
            stdtable = udsSess.findTable(sb.ToString());//预置库中的信息
            string columnNames = string.Empty;
            string realcolumnNames = string.Empty;//存储实际修改的列名称

            // Matching against these names is done on the lowercased column name, so the check
            // ignores case.
            IList<string> extralcolnames = new List<string>() { "updated", "updatedby", "createdtime" };
            IList<string> exsyscollist = new List<string>();
            cursyscolvaldic = new Dictionary<string, Hashtable>();//存储暂时无用的系统列

            string cursyscolumname = string.Empty;
            if (stdtable.DataTable.Rows.Count > 0)
            {
                for (int i = 0; i < stdtable.Count; i++)
                {
                    cursyscolumname = stdtable.DataTable.Rows[i]["columname"].ToString().ToLower();
                    // Example: columns code, createdtime, id, name give realcolumnNames
                    // "[createdtime]" and columnNames "[code],[createdtime],[id],[name]". The
                    // system column is selected but kept out of the compared list.
                    if (extralcolnames.Contains(cursyscolumname))
                    {
                        exsyscollist.Add(cursyscolumname);
                        if (realcolumnNames.Length > 0)//排除无需修改的系统字段列的列名
                        {
                            realcolumnNames = realcolumnNames + ",[" + cursyscolumname + "]";
                        }
                        else
                        {
                            realcolumnNames = realcolumnNames + "[" + cursyscolumname + "]";
                        }
                    }
                    if (columnNames.Length > 0)
                    {
                        columnNames = columnNames + ",[" + cursyscolumname + "]";
                    }
                    else
                    {
                        columnNames = columnNames + "[" + cursyscolumname + "]";
                    }
                }
            }
            if (realcolumnNames.Length > 0)
            {
                // cursyscolvaldic gets an entry only when a system column exists. Otherwise it
                // stays empty and the update builder adds no extra columns.
                cursyscolvaldic.Add(realcolumnNames, CollectionsUtil.CreateCaseInsensitiveHashtable());
            }

            columnNames = columnNames.ToLower();
            //得到对应表的所有列的信息以及列值
            sb.Clear();
            // The row loop below reads a column named id, so the table must have one among the
            // selected columns.
            sb.AppendFormat(" select {0} from {1} ", columnNames, exporttablename);
            if (sqlwhere != "")
            {
                sb.AppendFormat(" where {0} ", sqlwhere);
            }
            stdtable = udsSess.findTable(sb.ToString());
            string destablename = string.Empty;
            bool isprovidesql = false;
            if (stdtable.DataTable.Rows.Count > 0)
            {
                string id = string.Empty;
                string colvalues = string.Empty;
                for (int i = 0; i < stdtable.Count; i++)
                {
                    colvalues = string.Empty;
                    string cursyscolvalues = "";
                    id = stdtable.DataTable.Rows[i]["id"].ToString().ToLower();
                    // System-column values are always quoted as text or written as null, and are
                    // stored under the row's id so that the update builder can append them to an
                    // insert.
                    if (realcolumnNames.Length > 0)
                    {
                        string[] ralcolarr = realcolumnNames.Replace("[", "").Replace("]", "").Split(',');
                        foreach (string ralcolname in ralcolarr)
                        {
                            if (colvalues.Length > 0)
                            {
                                object cursyscol = stdtable.DataTable.Rows[i][ralcolname];
                                if (cursyscol == DBNull.Value)
                                {
                                    colvalues = colvalues + ",null";
                                }
                                else
                                {
                                    colvalues = colvalues + ",'" + cursyscol + "'";
                                }
                            }
                            else
                            {
                                object cursyscol = stdtable.DataTable.Rows[i][ralcolname];
                                if (cursyscol == DBNull.Value)
                                {
                                    colvalues = colvalues + "null";
                                }
                                else
                                {
                                    colvalues = colvalues + "'" + "" + cursyscol + "" + "'";
                                }
                            }
                        }
                        cursyscolvaldic[realcolumnNames].Add(id, colvalues);
                    }

                    // Builds the compared value list column by column, skipping system columns.
                    // Null stays null. Guid, String and DateTime values are quoted with inner
                    // single quotes doubled. Bool and Boolean become 1 or 0. Anything else is
                    // written unquoted by ToString. The header destablename is built only while
                    // the first row is processed, guarded by isprovidesql.
                    for (int j = 0; j < stdtable.DataTable.Columns.Count; j++)
                    {
                        string viewcolumname = stdtable.DataTable.Columns[j].ColumnName.ToLower();
                        if (exsyscollist.Contains(viewcolumname))
                        {
                            continue;
                        }
                        if (!isprovidesql)
                        {
                            if (destablename.Length > 0)
                            {
                                destablename = destablename + ",[" + viewcolumname + "]";
                            }
                            else
                            {
                                destablename = destablename + "[" + viewcolumname + "]";
                            }
                        }
                        if (stdtable.DataTable.Rows[i][j] == DBNull.Value)
                        {
                            cursyscolvalues += " null,";
                        }
                        else
                        {
                            if (stdtable.DataTable.Columns[j].DataType.Name == "Guid"
                                || stdtable.DataTable.Columns[j].DataType.Name == "String"
                                || stdtable.DataTable.Columns[j].DataType.Name == "DateTime")
                            {
                                cursyscolvalues = cursyscolvalues + "'" + stdtable.DataTable.Rows[i][j].ToString().Replace("'", "''") + "',";
                            }
                            else
                            {
                                if (stdtable.DataTable.Columns[j].DataType.Name == "Bool"
                                || stdtable.DataTable.Columns[j].DataType.Name == "Boolean")
                                {
                                    if (stdtable.DataTable.Rows[i][j].ToString().ToLower() == "true")
                                    {
                                        cursyscolvalues += "1,";
                                    }
                                    else
                                    {
                                        cursyscolvalues += "0,";
                                    }
                                }
                                else
                                    cursyscolvalues = cursyscolvalues + stdtable.DataTable.Rows[i][j] + ",";
                            }
                        }
                    }
                    // Drops the trailing comma the loop leaves after the last value.
                    cursyscolvalues = cursyscolvalues.Substring(0, cursyscolvalues.Length - 1);

                    // The header key is added once, with a case-insensitive id table; every row is
                    // then stored under it, and a repeated id makes Add throw.
                    if (!valitem.Keys.Contains(destablename) && !isprovidesql)
                    {
                        valitem.Add(destablename, CollectionsUtil.CreateCaseInsensitiveHashtable());
                        isprovidesql = true;
                    }
                    valitem[destablename].Add(id, cursyscolvalues);
                }
            }
            #endregion
            return valitem;
        }
        // 取出指定的标准库的表对应的列名和列值 无需比较的系统字段
        private Dictionary<string, Hashtable> GetColumnNameValuesByTableName(string exporttablename, string curDBName, out Dictionary<string, Hashtable> cursyscolvaldic, string sqlwhere = "")
        {
            // Overload for a database named in the session context: it passes no settings table,
            // so GetDbSession uses curDBName.
            return GetColumnNameValuesByTableName(exporttablename, curDBName, null, out cursyscolvaldic, sqlwhere);
        }
        // 取出指定的标准库的表对应的列名和列值 无需比较的系统字段
        private Dictionary<string, Hashtable> GetColumnNameValuesByTableName(string exporttablename, Hashtable stddbhs, out Dictionary<string, Hashtable> cursyscolvaldic, string sqlwhere = "")
        {
            // Overload for the standard database: it passes no name, so GetDbSession connects with
            // the settings table.
            return GetColumnNameValuesByTableName(exporttablename, null, stddbhs, out cursyscolvaldic, sqlwhere);
        }
        //根据主数据找到所有子表数据的ID
        private Dictionary<string, Hashtable> GetTableIds(string dtoName, string whereSQL, string DBName, Hashtable stddbhs)
        {
            // Returns three case-insensitive tables, curids, sonids and grandsonids, keyed by
            // table name and mapping to each table's lowercased, deduplicated id list. The main
            // table comes from eap_dto. Child and grandchild DTOs come from eap_dtoproperty rows
            // of type DTOCollection joined to eap_DTORelation. The main table is filtered by
            // whereSQL, children by their link field within the parent's values, and grandchildren
            // by their link field within the matched child ids.
            Dictionary<string, Hashtable> TableIds = new Dictionary<string, Hashtable>();
            Hashtable curTableIds = CollectionsUtil.CreateCaseInsensitiveHashtable();
            Hashtable sonTableIds = CollectionsUtil.CreateCaseInsensitiveHashtable();
            Hashtable grandsonTableIds = CollectionsUtil.CreateCaseInsensitiveHashtable();
            TableIds.Add("curids", curTableIds);
            TableIds.Add("sonids", sonTableIds);
            TableIds.Add("grandsonids", grandsonTableIds);
            DBSession dbSess = GetDbSession(DBName, stddbhs);

            StringBuilder sqlBuffer = new StringBuilder();
            StringBuilder dtoSqlBuffer = new StringBuilder();
            StringBuilder dtoSqlBufferSon = new StringBuilder();
            StringBuilder dtoSqlBufferGrandSon = new StringBuilder();
            string strIdsSon = "";
            string strIdsGrandson = "";
            // The DTO name is the only value in this method with its quotes doubled; a null name
            // is treated as empty.
            sqlBuffer.AppendFormat("select top 1 ID,TableName,Title from eap_dto where name= '{0}' ", (dtoName ?? string.Empty).Replace("'", "''"));
            UFTable tableDefs = new UFTable();
            UFTable tableSonDefs = new UFTable();
            tableDefs = dbSess.findTable(sqlBuffer.ToString());
            string tableName = "";
            string tableTitle = "";
            string idDTO = "";
            string idson = "";
            // When no DTO row matches, all three tables come back empty, and every diff section
            // for this database is empty.
            if (tableDefs.DataTable.Rows.Count > 0)//先找出子表与主表关系
            {
                idDTO = tableDefs.DataTable.Rows[0]["id"].ToString();
                tableName = tableDefs.DataTable.Rows[0]["TableName"].ToString();
                tableTitle = tableDefs.DataTable.Rows[0]["Title"].ToString();
                IList<string> idListBytablename = GetIdListBytableName(tableName, whereSQL, dbSess);
                TableIds["curids"].Add(tableName, idListBytablename);
            }
            else
            {
                return TableIds;
            }
            //找出所有子表表名
            sqlBuffer.Clear();
            // The relation query returns one row per child DTO, with FieldName as the parent's
            // link column and FieldNameSon as the child's link column.
            sqlBuffer.Append(" select b.idFromDTO ,b.idToDTO ,c.tablename,c.Title,b.idFromProperty,d.FieldName,b.idToProperty ,e.FieldName as FieldNameSon  from eap_dtoproperty a ");
            sqlBuffer.Append(" inner join eap_DTORelation b on a.id = b.idProperty ");
            sqlBuffer.Append(" inner join eap_dto c on b.idToDTO = c.ID ");
            sqlBuffer.Append(" inner join eap_dtoproperty d on b.idFromProperty = d.id ");
            sqlBuffer.Append(" inner join eap_dtoproperty e on b.idToProperty =e.id ");
            sqlBuffer.AppendFormat(" where a.iddto='{0}' and a.Type ='DTOCollection'", idDTO);
            tableDefs = dbSess.findTable(sqlBuffer.ToString());
            if (tableDefs.DataTable.Rows.Count > 0)//存储所有子表信息
            {
                string destablename = "";
                string sontitle = "";
                string fieldName = "";
                string fieldNameSon = "";


                // The parent link column is taken from the first relation row only and is used to
                // filter every child.
                fieldName = tableDefs.DataTable.Rows[0]["FieldName"].ToString();
                UFTable tableFieldValueDefs = new UFTable();
                sqlBuffer.Clear();
                //取出父表对应的子表字段的值
                if (whereSQL.Trim() == "")
                {
                    sqlBuffer.AppendFormat(" select {0} from {1} ", fieldName, tableName);
                }
                else
                {
                    sqlBuffer.AppendFormat(" select {0} from {1} where {2} ", fieldName, tableName, whereSQL);
                }
                tableFieldValueDefs = dbSess.findTable(sqlBuffer.ToString());

                if (tableFieldValueDefs.DataTable.Rows.Count > 0)
                {
                    for (int i = 0; i < tableFieldValueDefs.DataTable.Rows.Count; i++)
                    {
                        // Link values are quoted when the column is Guid, String or DateTime and
                        // written raw otherwise. Example: values g1 and g2 become " in
                        // ('g1','g2')", giving each child the filter "linkfield in ('g1','g2')".
                        if (tableFieldValueDefs.DataTable.Columns[0].DataType.Name == "Guid"
                                || tableFieldValueDefs.DataTable.Columns[0].DataType.Name == "String"
                                || tableFieldValueDefs.DataTable.Columns[0].DataType.Name == "DateTime")
                        {
                            strIdsSon = strIdsSon + "'" + tableFieldValueDefs.DataTable.Rows[i][0].ToString() + "',";
                        }
                        else
                        {
                            strIdsSon = strIdsSon + tableFieldValueDefs.DataTable.Rows[i][0].ToString() + ",";
                        }
                    }
                }
                else
                {
                    // With no parent link values there are no child or grandchild rows to follow,
                    // so only the main table's ids are returned.
                    return TableIds;
                }
                strIdsSon = strIdsSon.Substring(0, strIdsSon.Length - 1);
                strIdsSon = " in (" + strIdsSon + ")";
                for (int i = 0; i < tableDefs.Count; i++)
                {
                    fieldNameSon = tableDefs.DataTable.Rows[i]["FieldNameSon"].ToString();
                    destablename = tableDefs.DataTable.Rows[i]["tablename"].ToString();
                    sontitle = tableDefs.DataTable.Rows[i]["Title"].ToString();
                    idson = tableDefs.DataTable.Rows[i]["idToDTO"].ToString();
                    IList<string> idListBytablename = GetIdListBytableName(destablename, fieldNameSon + strIdsSon, dbSess);
                    // Hashtable.Add throws if two children share a table name, ignoring case, and
                    // nothing in this method catches it.
                    TableIds["sonids"].Add(destablename, idListBytablename);
                    #region  存储所有子表内容

                    sqlBuffer.Clear();
                    sqlBuffer.Append(" select b.idFromDTO ,b.idToDTO ,c.tablename,c.Title,b.idFromProperty,d.FieldName,b.idToProperty ,e.FieldName as FieldNameGrandson  from eap_dtoproperty a ");
                    sqlBuffer.Append(" inner join eap_DTORelation b on a.id = b.idProperty ");
                    sqlBuffer.Append(" inner join eap_dto c on b.idToDTO = c.ID ");
                    sqlBuffer.Append(" inner join eap_dtoproperty d on b.idFromProperty = d.id ");
                    sqlBuffer.Append(" inner join eap_dtoproperty e on b.idToProperty =e.id ");
                    sqlBuffer.AppendFormat(" where a.iddto='{0}' and a.Type ='DTOCollection'", idson);
                    // Repeats the relation lookup for each child DTO to find that child's own
                    // children.
                    tableSonDefs = dbSess.findTable(sqlBuffer.ToString());

                    if (tableSonDefs.DataTable.Rows.Count > 0)
                    {
                        string destablenameson = "";
                        string sontitleSon = "";
                        string fieldNameGrandson = "";
                        fieldNameGrandson = tableSonDefs.DataTable.Rows[0]["FieldNameGrandson"].ToString();
                        UFTable tableFieldValueDefsGrandson = new UFTable();
                        sqlBuffer.Clear();
                        // Grandchild link values are the ID values of the child rows that matched
                        // this child's filter.
                        sqlBuffer.AppendFormat(" select ID from {0} where {1} ", destablename, fieldNameSon + strIdsSon);
                        tableFieldValueDefsGrandson = dbSess.findTable(sqlBuffer.ToString());

                        // strIdsGrandson is reset for each child, so each child's grandchildren
                        // are filtered only by that child's own rows. A child with no matching
                        // rows is skipped with continue, leaving its grandchildren out.
                        strIdsGrandson = "";
                        if (tableFieldValueDefsGrandson.DataTable.Rows.Count > 0)
                        {
                            for (int j = 0; j < tableFieldValueDefsGrandson.DataTable.Rows.Count; j++)
                            {
                                if (tableFieldValueDefsGrandson.DataTable.Columns[0].DataType.Name == "Guid"
                                       || tableFieldValueDefsGrandson.DataTable.Columns[0].DataType.Name == "String"
                                       || tableFieldValueDefsGrandson.DataTable.Columns[0].DataType.Name == "DateTime")
                                {
                                    strIdsGrandson = strIdsGrandson + "'" + tableFieldValueDefsGrandson.DataTable.Rows[j][0].ToString() + "',";
                                }
                                else
                                {
                                    strIdsGrandson = strIdsGrandson + tableFieldValueDefsGrandson.DataTable.Rows[j][0].ToString() + ",";
                                }
                            }
                        }
                        else
                        {
                            continue;
                        }
                        strIdsGrandson = strIdsGrandson.Substring(0, strIdsGrandson.Length - 1);
                        // Example: child ids c1 and c2 give " in ('c1','c2')" when ID is a Guid or
                        // string, and each grandchild table is read with "linkfield in
                        // ('c1','c2')".
                        strIdsGrandson = " in (" + strIdsGrandson + ")";
                        for (int j = 0; j < tableSonDefs.Count; j++)
                        {
                            fieldNameGrandson = tableSonDefs.DataTable.Rows[j]["FieldNameGrandson"].ToString();
                            destablenameson = tableSonDefs.DataTable.Rows[j]["tablename"].ToString();
                            sontitleSon = tableSonDefs.DataTable.Rows[j]["Title"].ToString();
                            IList<string> idListBytablenameson = GetIdListBytableName(destablenameson, fieldNameGrandson + strIdsGrandson, dbSess);
                            // As with child tables, a grandchild table name seen twice makes Add
                            // throw.
                            TableIds["grandsonids"].Add(destablenameson, idListBytablenameson);

                        }
                    }
                    #endregion
                }
            }
            return TableIds;
        }

        //根据主数据找到所有子表数据的ID
        private Dictionary<string, Hashtable> GetTableIds(string dtoName, string whereSQL, string DBName)
        {
            // Overload for the session user's database, identified by name.
            return GetTableIds(dtoName, whereSQL, DBName, null);
        }
        //根据主数据找到所有子表数据的ID
        private Dictionary<string, Hashtable> GetTableIds(string dtoName, string whereSQL, Hashtable stddbhs)
        {
            // Overload for the standard database, reached through the settings table.
            return GetTableIds(dtoName, whereSQL, null, stddbhs);
        }
        //根据表名，
        private IList<string> GetIdListBytableName(string tableName, string whereSQL, DBSession dbSession)
        {
            // Returns the distinct ids of a table, lowercased, in query order. An empty whereSQL
            // reads all rows. Lowercasing lets the diff builders match ids from the two databases
            // with List.Contains regardless of letter case.
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(" select id from {0} ", tableName);
            if (whereSQL != "")
            {
                sb.AppendFormat(" where {0} ", whereSQL);
            }
            UFTable temp = dbSession.findTable(sb.ToString());
            IList<string> idList = new List<string>();
            if (temp.DataTable.Rows.Count > 0)
            {
                string tid = string.Empty;
                for (int i = 0; i < temp.Count; i++)
                {
                    tid = temp.DataTable.Rows[i]["id"].ToString().ToLower();
                    if (!idList.Contains(tid))
                    {
                        idList.Add(tid);
                    }
                }
            }
            return idList;
        }
        //工厂
        private DBSession GetDbSession(string curdbName, Hashtable stddbhs)
        {
            // A non-empty name takes precedence and opens the user-controlled transaction session
            // for that data source. Otherwise a SQL Server session is opened from the four
            // settings keys. With neither a name nor a table, indexing the null table throws.
            DBSession dbsession = null;
            if (!string.IsNullOrEmpty(curdbName))
            {
                dbsession = DBSessionFactory.getUserCtrlTranSession(curdbName);
            }
            else
            {
                string servername = stddbhs["servername"] as string;
                string userName = stddbhs["username"] as string;
                string pwd = stddbhs["pwd"] as string;
                string dbname = stddbhs["dbname"] as string;
                dbsession = DBSessionFactory.getDBSession(Ufida.T.EAP.Dict.DBType.SQLServer, servername, dbname, userName, pwd);
            }
            return dbsession;
        }
        //解析数据为导入语句
        private string GetExportSQL(string exporttablename, string sqlwhere = "")
        {
            // Reads rows through the default DBSessionFactory session, not through either diff
            // session. It returns a Delete followed by one insert per row, so running the script
            // replaces those rows. With a filter, the Delete reuses it; without one, it lists
            // every id read. No rows gives an empty string.
            DBSession udsSess = DBSessionFactory.getDBSession();
            StringBuilder sb = new StringBuilder();
            UFTable stdtable = new UFTable();
            string exportsql = "";
            string delsql = "";
            StringBuilder syssqlbuilder = new StringBuilder();

            #region 

            //得到表的自增列名
            sb.Clear();
            syssqlbuilder.Clear();

            sb.Append(" select column_name from information_schema.columns  ");
            // Same identity lookup as the comparison code: the identity column, if any, is
            // excluded from the insert.
            sb.AppendFormat("  where table_name= '{0}' and  columnproperty(object_id('{0}'),column_name,'isidentity')=1  ", exporttablename);
            stdtable = udsSess.findTable(sb.ToString());//预置库中的信息
            var keyIdColumnName = "";
            if (stdtable.DataTable.Rows.Count > 0)
            {
                keyIdColumnName = stdtable.DataTable.Rows[0]["COLUMN_NAME"].ToString();
            }
            //得到内容项表的列名和列属性 table_name，column_name,data_type,is_nullable,is_identity       
            sb.Clear();
            sb.Append(" select syscolumns.name as columname,systypes.name as typename,syscolumns.isnullable,syscolumns.length from syscolumns, systypes   ");
            // Identity and timestamp columns are left out, so the inserts never write them. Unlike
            // the comparison query, this one is not sorted.
            sb.AppendFormat(" where syscolumns.xusertype = systypes.xusertype and syscolumns.id = object_id('{0}') and syscolumns.name <> '{1}' and systypes.name <> 'timestamp' ", exporttablename, keyIdColumnName);
            stdtable = udsSess.findTable(sb.ToString());//预置库中的信息
            string columnNames = "";
            if (stdtable.DataTable.Rows.Count > 0)
            {
                for (int i = 0; i < stdtable.Count; i++)
                {
                    columnNames = columnNames + "[" + stdtable.DataTable.Rows[i]["columname"] + "]" + ",";

                }
                // Drops the trailing comma; the bracketed list is used both in the select and in
                // every insert's column list.
                columnNames = columnNames.Substring(0, columnNames.Length - 1);
            }
            //得到对应表的所有列的信息以及列值
            sb.Clear();
            sb.AppendFormat(" select {0} from {1} ", columnNames, exporttablename);
            if (sqlwhere != "")
            {
                sb.AppendFormat(" where {0} ", sqlwhere);
            }
            stdtable = udsSess.findTable(sb.ToString());
            if (stdtable.DataTable.Rows.Count > 0)
            {
                string idstr = "";
                for (int i = 0; i < stdtable.Count; i++)
                {
                    string colvalues = "";
                    // Ids are collected only when there is no filter, because with a filter the
                    // Delete reuses that filter instead.
                    if (sqlwhere == "")
                    {
                        idstr = idstr + "'" + stdtable.DataTable.Rows[i]["id"] + "',";
                    }

                    //insert into 目标表(列1,列2,…) values(值1,值2,…)
                    for (int j = 0; j < stdtable.DataTable.Columns.Count; j++)
                    {
                        // Same literal formatting as the comparison code: null, quoted and escaped
                        // Guid, String and DateTime values, 1 or 0 for booleans, and raw ToString
                        // otherwise. Example: a row (g1, "O'Neil", true, 5) becomes
                        // "'g1','O''Neil',1,5".
                        if (stdtable.DataTable.Rows[i][j] == DBNull.Value)
                        {
                            colvalues += " null,";
                        }
                        else
                        {
                            if (stdtable.DataTable.Columns[j].DataType.Name == "Guid"
                                || stdtable.DataTable.Columns[j].DataType.Name == "String"
                                || stdtable.DataTable.Columns[j].DataType.Name == "DateTime")
                            {
                                colvalues = colvalues + "'" + stdtable.DataTable.Rows[i][j].ToString().Replace("'", "''") + "',";
                            }
                            else
                            {
                                if (stdtable.DataTable.Columns[j].DataType.Name == "Bool"
                                    || stdtable.DataTable.Columns[j].DataType.Name == "Boolean")
                                {
                                    if (stdtable.DataTable.Rows[i][j].ToString().ToLower() == "true")
                                    {
                                        colvalues += "1,";
                                    }
                                    else
                                    {
                                        colvalues += "0,";
                                    }
                                }
                                else
                                    colvalues = colvalues + stdtable.DataTable.Rows[i][j] + ",";
                            }
                        }
                    }
                    // Drops the trailing comma left after the last value.
                    colvalues = colvalues.Substring(0, colvalues.Length - 1);
                    syssqlbuilder.Append(Environment.NewLine + "insert into " + exporttablename + "(" + columnNames + ")" + Environment.NewLine +
                                           "            values (" + colvalues + ") ");
                }
                if (sqlwhere != "")
                {
                    delsql = Environment.NewLine + "Delete from " + exporttablename + " where " + sqlwhere;
                }
                else
                {
                    idstr = idstr.Substring(0, idstr.Length - 1);
                    delsql = Environment.NewLine + "Delete from " + exporttablename + " where id in (" + idstr + ")";
                }
            }
            #endregion
            // The Delete precedes the inserts, so rows with these ids are removed before they are
            // inserted again.
            return delsql + syssqlbuilder.ToString();
        }
    }
}
