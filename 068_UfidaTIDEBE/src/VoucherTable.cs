/*
 * Supports voucher table metadata: lookups against eap_dtoproperty and eap_vouchertable, an update
 * override, and creation of a companion summary table. A summary table is identified by name, the
 * source table's name plus _Sum. CreateSumTable produces that name, and GetIsSumDetail looks for
 * it under the same voucher. The lookup methods return null or false on empty input, when no row
 * matches, and when the query throws.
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
using Ufida.T.EAP.MetaInfo;

namespace Ufida.T.IDE.BE
{
    [Export(typeof(IBusinessEntity), "VoucherTable", FactoryScopeEnu.NoShare, "VoucherTable元数据实体")]
    public class VoucherTable : BusinessEntityTemplate<TableInfo>
    {
        /// <summary>
        /// 通过DTO名称 获取对应的DTO属性
        /// </summary>
        /// <param name="dtoName"></param>
        /// <returns></returns>
        public DTOPropertyDTO GetDTOObjByDTOName(string dtoName)
        {
            DTOPropertyDTO dtoProperty = null;
            string sqlStr = string.Empty;
            // A null dtoName is treated as empty and quotes are doubled; the subquery selects DTOs
            // by name, and only the first property row returned is mapped.
            sqlStr = string.Format("select ID, Code, Name from eap_dtoproperty where idToDTO in (select ID from eap_dto where name='{0}')", (dtoName ?? string.Empty).Replace("'", "''"));
            try
            {
                DBSession dbSession = DBSessionFactory.getDBSession();
                UFTable uftbl = dbSession.findTable(sqlStr);
                if (uftbl != null && uftbl.DataTable.Rows.Count > 0)
                {
                    DataRow dataRow = uftbl.DataTable.Rows[0];
                    dtoProperty = new DTOPropertyDTO();
                    // The ID column must hold text that parses as a Guid; if it does not, the
                    // constructor throws and the catch returns the object already created above,
                    // with Code and Name not yet set.
                    dtoProperty.ID = new Guid(dataRow["ID"].ToString());
                    dtoProperty.Code = dataRow["Code"] == null ? null : dataRow["Code"].ToString();
                    dtoProperty.Name = dataRow["Name"] == null ? null : dataRow["Name"].ToString();
                }
            }
            catch (Exception ex)
            {
                return dtoProperty;
            }
            return dtoProperty;
        }
        /// <summary>
        /// 检查当前表是否已生成汇总表
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="voucherId"></param>
        /// <returns></returns>
        public bool GetIsSumDetail(string tableName, string voucherId)
        {
            bool isSumDetail = false;
            string sql;
            DBSession dbSession;
            UFTable uftable;
            DataRow dataRow;
            if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(voucherId))
                return isSumDetail;
            sql = string.Empty;
            // For tableName Detail and voucher V1, this looks for a row named Detail_Sum with
            // voucherID V1, the name CreateSumTable gives a summary table.
            sql = string.Format("select ID from eap_vouchertable where voucherID = '{0}' and name = '{1}'", voucherId.Replace("'", "''"), (tableName + "_Sum").Replace("'", "''"));
            try
            {
                dbSession = DBSessionFactory.getDBSession();
                uftable = dbSession.findTable(sql);
                if (uftable != null && uftable.DataTable.Rows.Count > 0)
                {
                    dataRow = uftable.DataTable.Rows[0];
                    // Any matching row with a non-empty ID makes the result true; an empty ID, no
                    // row or a failed query leaves it false.
                    if (dataRow["ID"] != null && string.IsNullOrEmpty(dataRow["ID"].ToString()) == false)
                    {
                        isSumDetail = true;
                    }
                }
            }
            catch (Exception ex)
            {
                return isSumDetail;
            }
            return isSumDetail;
        }
        protected override void Update()
        {

            this.OnUpdating();
            DBSession session = DBSessionFactory.getDBSession();
            string strSql = string.Empty;
            TableInfo tempObj = this.DTO;
            strSql = NewDTOSqlHelper.getUpdateString(new OqlCommand(), session, tempObj, false,
                tempObj.ChangedProperty.Cast<string>().ToList(), null);
            session.beginTransaction();
            // There is no finally block here, so if executeNonQuery throws, the exception leaves
            // before endTransaction and OnUpdated run.
            session.executeNonQuery(strSql);
            session.endTransaction();
            this.OnUpdated();

        }


        /// <summary>
        /// 获取VoucherTableId
        /// </summary>
        /// <param name="voucherId"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public string GetVoucherTableId(string voucherId, string tableName)
        {
            string sql;
            DBSession dbSession;
            UFTable uftable;
            if (string.IsNullOrEmpty(tableName) || string.IsNullOrEmpty(voucherId))
                return null;
            // Both the voucher ID and the exact table name must match; the first row's ID is
            // returned as text.
            sql = string.Format("select ID from eap_vouchertable where voucherId = '{0}' and name = '{1}'", voucherId.Replace("'", "''"), tableName.Replace("'", "''"));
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

        public TableInfo CreateSumTable(TableInfo tableInfo)
        {
            TableInfo tableInfo_sum;
            try
            {
                NewDTOPersister newDtoPersister = new NewDTOPersister();
                // This throw happens inside the try, so it reaches the caller through the catch's
                // rethrow.
                if (tableInfo == null)
                    throw new ArgumentNullException("CreateSumTable", "用于生成汇总的表格元数据为空");
                // A missing VoucherID is copied from the first column, and this writes it back
                // onto the caller's tableInfo; with no columns it stays null.
                if (tableInfo.VoucherID == null)
                {
                    if (tableInfo.Columns != null && tableInfo.Columns.Count > 0)
                    {
                        tableInfo.VoucherID = tableInfo.Columns.First().VoucherID;
                    }
                }
                // The copy gets a fresh ID and the name Source_Sum, sits one tab later (TabIndex 2
                // gives 3), and is read-only. It also hides its status bar and has an empty parent
                // field name; the other display settings are copied from the source.
                tableInfo_sum = new TableInfo()
                {
                    ID = ObjectID.NewObjectID().ToString(),
                    Name = string.Format("{0}_Sum", tableInfo.Name),
                    Title = "汇总",
                    DtoName = tableInfo.DtoName,
                    VoucherID = tableInfo.VoucherID,
                    TabIndex = tableInfo.TabIndex + 1,
                    Visible = tableInfo.Visible,
                    AllowAdd = tableInfo.AllowAdd,
                    AllowDelete = tableInfo.AllowDelete,
                    ReadOnly = true,
                    AllowSorting = tableInfo.AllowSorting,
                    ColumnMoveable = tableInfo.ColumnMoveable,
                    ColumnSizeable = tableInfo.ColumnSizeable,
                    RowHeaderVisible = tableInfo.RowHeaderVisible,
                    TotalRowVisible = tableInfo.TotalRowVisible,
                    StatusBarVisible = false,
                    TableType = tableInfo.TableType,
                    OriginalTitle = "汇总",
                    TableTypeEnu = tableInfo.TableTypeEnu,
                    ParentFieldName = string.Empty
                };
                // These three values are stored as dynamic fields: SumFrom holds the source
                // table's name and IsSumDetail marks the copy. SaveDynPropertyToField is called
                // only after all three are set.
                tableInfo_sum.SetFieldValue("ChildGridAncherType", "0");
                tableInfo_sum.SetFieldValue("SumFrom", tableInfo.Name);
                tableInfo_sum.SetFieldValue("IsSumDetail", "true");
                tableInfo_sum.SaveDynPropertyToField("DynPropertyString");
                // The table here, and each cloned column below, is marked New before
                // SaveMultilayer saves the whole tree.
                tableInfo_sum.Status = DTOStatus.New;

                if (tableInfo.Columns != null && tableInfo.Columns.Count > 0)
                {
                    foreach (var column in tableInfo.Columns)
                    {
                        // Each column is cloned, given its own ID and pointed at the summary
                        // table's ID, with MustRender set to False.
                        TableColumnInfo tableColumnInfo_sum = column.Clone() as TableColumnInfo;
                        tableColumnInfo_sum.ID = ObjectID.NewObjectID().ToString();
                        tableColumnInfo_sum.TableID = tableInfo_sum.ID;
                        tableColumnInfo_sum.SetFieldValue("MustRender", "False");
                        tableColumnInfo_sum.SaveDynPropertyToField("DynPropertyString");
                        tableColumnInfo_sum.Status = DTOStatus.New;
                        tableInfo_sum.Columns.Add(tableColumnInfo_sum);
                    }
                }
                // One SaveMultilayer call saves the summary table together with its cloned
                // columns; any failure is rethrown to the caller.
                newDtoPersister.SaveMultilayer(tableInfo_sum);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return tableInfo_sum;
        }
    }
}
