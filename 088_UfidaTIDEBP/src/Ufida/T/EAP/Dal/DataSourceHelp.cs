/*
 * DataFieldDict gathers the type names used for DTO properties as string constants.
 * DataSourceHelp.getDataBaseTables returns the database's table names as an array.
 */
using System;
using System.Data;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Query;

namespace Ufida.T.EAP.Dal
{
    public class DataFieldDict
    {
        public const string ID="ID";
	    public const string String="String";
        public const string Int="Int";
        public const string Long="Long";
        public const string Double="Double";
        public const string Decimal="Decimal";
        public const string Date="Date";
        public const string DateTime="DateTime";
        public const string Byte="Byte";
        public const string TimeStamp="TimeStamp";
        public const string Bytes="Bytes";
        public const string Bool="Bool";
        public const string Enum="Enum";
        public const string DTO="DTO";
        public const string DTOCollection="DTOCollection";
        public const string SysInfo = "SysInfo";
        public const string DTOProp = "DTOProp";
        public const string Express = "Express";
    }
    public class DataSourceHelp
    {
        public static string[] getDataBaseTables(string where)
        {
            // The where argument is appended as-is, so callers pass the whole clause including
            // WHERE, or an empty string. The MSysObjects query ignores it and lists type 1 objects
            // whose names do not start with MSys.
            string sqlstr = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES " + where + " order by table_name";
            string sqlstr1 = "select   [Name]   from   MSysObjects   where   type=1  and not([Name] like 'MSys%')";
            DBSession session = DBSessionFactory.getDBSession();
            UFDataTable dt = session.search(new SqlBranch(sqlstr, sqlstr1)); 
            if (dt != null && dt.Count>0)
            {
                string[] strs = new string[dt.Count];
                for (int i = 0; i < dt.Count; i++)
                {
                    UFDataRow dr = dt[i];
                    object obj = dr.GetValue(0);
                    strs[i] = obj.ToString();
                }
                 return strs;
            }
            else
            {
                // No rows gives null rather than an empty array, so callers must test for null
                // first.
                return null;
            }
            
        }
        
    }
}
