/*
 * Persists edits to TabInfo metadata through an Update override. It fires OnUpdating, then builds
 * an update statement from the DTO's ChangedProperty names. The statement runs in a transaction
 * that is ended in a finally block, and OnUpdated fires only after a run that did not throw.
 */
using System.Linq;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Aop.Attribute;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Dal;
using System.Data;

namespace Ufida.T.IDE.BE
{
    [Export(typeof(IBusinessEntity), "VoucherTab", FactoryScopeEnu.NoShare, "VoucherTab元数据实体")]
    public class VoucherTab : BusinessEntityTemplate<TabInfo>
    {
        protected override void Update()
        {

            this.OnUpdating();
            DBSession session = DBSessionFactory.getDBSession();
            string strSql = string.Empty;
            TabInfo tempObj = this.DTO;
            // Every ChangedProperty entry must be a string, or the cast throws before any SQL
            // runs.
            strSql = NewDTOSqlHelper.getUpdateString(new OqlCommand(), session, tempObj, false,
                tempObj.ChangedProperty.Cast<string>().ToList(), null);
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
