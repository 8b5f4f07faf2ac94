/*
 * Supports voucher table column metadata. It resolves the DTO behind a voucher table, updates a
 * column, and adds or deletes columns of a summary table. GetTableDataSourceDtoId chains three
 * lookups in one query: voucher name to voucher id, then that voucher's table DtoName, then that
 * DTO's ID. AddToSumTable and DeleteSumTableColumn save or delete through NewDTOPersister, and the
 * summary table is passed in by the caller.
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
using Ufida.T.EAP.Dal;
using System.Data;
using Ufida.T.EAP.MetaInfo;

namespace Ufida.T.IDE.BE
{
    [Export(typeof(IBusinessEntity), "VoucherTableColumn", FactoryScopeEnu.NoShare, "VoucherTableColumn元数据实体")]
    public class VoucherTableColumn : BusinessEntityTemplate<TableColumnInfo>
    {
        public string GetTableDataSourceDtoId(string voucherName, string tableName)
        {
            string sql;
            DBSession dbSession;
            UFTable uftable;
            if (string.IsNullOrEmpty(voucherName) || string.IsNullOrEmpty(tableName))
                return null;
            sql = string.Empty;
            // Placeholder {1} takes the table name and {0} the voucher name, following the
            // argument order; no match or a failed query gives null.
            sql = string.Format("select ID from eap_dto where name in (select DtoName from eap_vouchertable where name = '{1}' and voucherid = (select id from eap_voucher where name = '{0}'))", voucherName.Replace("'", "''"), tableName.Replace("'", "''"));
            try
            {
                dbSession = DBSessionFactory.getDBSession();
                uftable = dbSession.findTable(sql);
                if (uftable != null && uftable.DataTable.Rows.Count > 0)
                {
                    return uftable.DataTable.Rows[0]["ID"].ToString();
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

        protected override void Update()
        {

            this.OnUpdating();
            DBSession session = DBSessionFactory.getDBSession();
            string strSql = string.Empty;
            TableColumnInfo tempObj = this.DTO;
            strSql = NewDTOSqlHelper.getUpdateString(new OqlCommand(), session, tempObj, false,
                tempObj.ChangedProperty.Cast<string>().ToList(), null);
            session.beginTransaction();
            // If executeNonQuery throws, the exception leaves before endTransaction and OnUpdated
            // run.
            session.executeNonQuery(strSql);
            session.endTransaction();
            this.OnUpdated();

        }

        /// <summary>
        /// One persister per entity instance, used by AddToSumTable; DeleteSumTableColumn creates
        /// its own.
        /// </summary>
        private NewDTOPersister newDtoPersister = new NewDTOPersister();

        public TableColumnInfo AddToSumTable(TableColumnInfo tableColumnInfo, TableInfo tableInfo_sum)
        {
            // Either argument being null returns null without saving anything.
            if (tableColumnInfo == null || tableInfo_sum == null)
                return null;
            // The clone is pointed at the summary table and gets a new ID; its other properties
            // are left as cloned.
            TableColumnInfo tableColumnInfo_sum = tableColumnInfo.Clone() as TableColumnInfo;
            tableColumnInfo_sum.TableID = tableInfo_sum.ID;
            tableColumnInfo_sum.ID = ObjectID.NewObjectID();
            try
            {
                newDtoPersister.SaveMultilayer(tableColumnInfo_sum);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return tableColumnInfo_sum;
        }

        public bool DeleteSumTableColumn(TableColumnInfo tableColumnInfo)
        {
            if (tableColumnInfo == null)
                throw new ArgumentNullException("Delete Sum TableColumn", "要删除的元数据为空");
            NewDTOPersister newDtoPersister = new NewDTOPersister();
            // Returns true once Delete returns; a null column throws ArgumentNullException, and
            // any failure from Delete propagates to the caller.
            newDtoPersister.Delete(tableColumnInfo);
            return true;
        }
    }
}
