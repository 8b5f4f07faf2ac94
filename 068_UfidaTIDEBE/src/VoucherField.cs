/*
 * Persists LabelControlInfo metadata and looks up reference settings. GetRefDataRow queries
 * eap_refset, using one argument as a column name and the other as the value to match, and returns
 * the first matching row or null. Create and Update follow the same sequence. Each fires its
 * pre-hook, then builds SQL for the DTO through NewDTOSqlHelper. Each then brackets the column
 * names Top, Left and Precision so they are read as identifiers, and runs the statement in a
 * transaction that is ended in a finally block. The post-hook fires only when execution did not
 * throw.
 */
using System;
using System.Linq;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Aop.Attribute;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.ErrorInfo;
using System.Data;
using Ufida.T.EAP.Dal;

namespace Ufida.T.IDE.BE
{
    [Export(typeof(IBusinessEntity), "VoucherField", FactoryScopeEnu.NoShare, "VoucherField 元数据实体")]
    public class VoucherField : BusinessEntityTemplate<LabelControlInfo>
    {
        /// <summary>
        /// 根据数据对象名获取对应参照元数据
        /// </summary>
        /// <param name="refObject"></param>
        /// <param name="solutionName"></param>
        /// <returns></returns>
        public DataRow GetRefDataRow(string refObject, string solutionName)
        {
            string sqlstr = string.Empty;
            DBSession dbSession;
            UFTable uftbl;
            if (string.IsNullOrEmpty(refObject) || string.IsNullOrEmpty(solutionName))
                return null;
            // refObject goes into the SQL unquoted as a column name, so any character other than a
            // letter, digit or underscore makes the method return null without querying.
            if (!refObject.All(ch => char.IsLetterOrDigit(ch) || ch == '_'))
                return null;
            // Single quotes in the value are doubled, so a'b becomes 'a''b' inside the literal.
            sqlstr = string.Format("select * from eap_refset where {0}='{1}'", refObject, solutionName.Replace("'", "''"));

            try
            {
                dbSession = DBSessionFactory.getDBSession();
                uftbl = dbSession.findTable(sqlstr);
                // Only the first row is returned when several match; no rows, like a query that
                // throws, yields null.
                if (uftbl != null && uftbl.DataTable.Rows.Count > 0)
                {
                    return uftbl.DataTable.Rows[0];
                }
                else
                {
                    return null;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        protected override void Create()
        {
            this.OnCreating();
            DBSession session = DBSessionFactory.getDBSession();
            string strSql = string.Empty;
            LabelControlInfo tempObj = this.DTO;
            strSql = NewDTOSqlHelper.getCreateString(session, tempObj, null, new OqlCommand());
            //trick 关键字的替换
            strSql = strSql.Replace(",Top", ",[Top]");
            // These replacements match only the comma-prefixed form, so ,Left becomes ,[Left]
            // wherever it appears in the generated insert.
            strSql = strSql.Replace(",Left", ",[Left]");
            strSql = strSql.Replace(",Precision", ",[Precision]");
            // endTransaction runs in the finally block whether or not the statement succeeds,
            // while OnCreated is reached only if executeNonQuery did not throw.
            session.beginTransaction();
            try
            {
                session.executeNonQuery(strSql);
            }
            finally
            {
                session.endTransaction();
            }
            this.OnCreated();
        }

        protected override void Update()
        {
            this.OnUpdating();
            DBSession session = DBSessionFactory.getDBSession();
            string strSql = string.Empty;
            LabelControlInfo tempObj = this.DTO;
            // The names in ChangedProperty are cast to strings and passed as the property list for
            // the update statement; an entry that is not a string makes the cast throw before any
            // SQL runs.
            strSql = NewDTOSqlHelper.getUpdateString(new OqlCommand(), session, tempObj, false,
                tempObj.ChangedProperty.Cast<string>().ToList(), null);
            //trick 关键字的替换
            strSql = strSql.Replace(",Top)", ",[Top])");
            // In the update the match also needs a closing parenthesis right after the name, so
            // ,Left) becomes ,[Left]) while ,Left followed by another column stays as it is.
            strSql = strSql.Replace(",Left)", ",[Left])");
            strSql = strSql.Replace(",Precision)", ",[Precision])");

            session.beginTransaction();
            try
            {
                session.executeNonQuery(strSql);
            }
            finally
            {
                session.endTransaction();
            }
            this.OnUpdated();

        }
    }
}
