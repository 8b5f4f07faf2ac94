/*
 * Builds a cost summary: Query runs five single-value aggregate SQL statements (sale cost, other
 * outbound cost, expense spending, receipt allowances, distribution cost) and packs them into a
 * one-row DataTable. The other public methods return the breakdown behind single totals, grouped
 * per inventory or per level-one expense item. Each statement is concatenated from the where text
 * and the extra text that the base class's FirstLayerWhereSql or SecondLayerWhereSql produce for a
 * code, plus optional begin-date and permission fragments. Sale cost reads stock records or sale
 * delivery lines depending on IsSAWorkflow, in both the summary and its breakdown.
 */
using System;
using System.Collections.Generic;

using System.Data;
using Ufida.T.EAP.Data;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// [成本汇总表]子表数据查询类
    /// </summary>
    public class CostQuery : AbstractViewQuery
    {
        #region [ 查询 ]

        /// <summary>
        /// 获得数据表。
        /// </summary>
        /// <param name="queryParameters"></param>
        public override DataTable Query(Dictionary<string, Object> queryParameters)
        {
            DataTable dataTable = new DataTable("Table_Cost");

            // Each FirstLayerWhereSql call below overwrites both strWhere and strWhereTemp for its
            // own code, so every block must build its SQL right after its own call, before the
            // next block replaces them.
            string strWhereTemp = "";
            string strWhere = null;

            //销售成本:明细联查
            #region [ 销售成本 ]
            string sql;
            // The source of sale cost depends on IsSAWorkflow: when true it comes from stock
            // records of one fixed voucher type, otherwise from sale delivery lines.
            if (IsSAWorkflow() == true)
            {
                // strWhereTemp is placed between the last join and the where keyword, so it can
                // only add join text. strWhere follows a literal "and", so it must be a complete
                // condition.
                strWhere = FirstLayerWhereSql(queryParameters, "ST1021", out strWhereTemp);

                // The outer isnull turns the null that sum returns over zero rows into 0, so the
                // statement yields one row holding a number; Query relies on that when it reads
                // Rows[0][0]. The begin-date fragment is appended directly after strWhere with no
                // separator.
                sql = @"select   isnull(sum(isnull(rdrecord_b.amount,0)+isnull(dispatchadjust,0)),0) 
                        from     st_rdrecord_b rdrecord_b 
		                         inner join st_rdrecord as rdrecord on rdrecord_b.idrdrecorddto=rdrecord.id " + strWhereTemp +
                " where    idvouchertype='bb007f33-c0f0-4a19-8588-1e0e314d1f56' " + @"
                                 and rdrecord.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + strWhere + GetVoucherSysBeginDate("ST1021");
            }
            else
            {
                strWhere = FirstLayerWhereSql(queryParameters, "SA04", out strWhereTemp);

                // costamount and adjustamount are each defaulted to 0 before adding, so a line
                // with only one of them filled still counts; for example cost 100 with a null
                // adjustment adds 100 rather than a null. Inventory flagged islaborcost is
                // excluded.
                sql = @"select   isnull(sum(isnull(costamount,0)+isnull(adjustamount,0)),0) 
                        from     sa_saledelivery_b saledeliverydetaildto
		                         inner join sa_saledelivery saledelivery on saledeliverydetaildto.idsaledeliverydto=saledelivery.id 
                                 inner join aa_inventory inventory on saledeliverydetaildto.idinventory=inventory.id " + strWhereTemp +
                " where    saledelivery.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' " + @"
                                 and inventory.islaborcost=0 and " + strWhere + GetVoucherSysBeginDate("SA04");
            }
            // findTable wraps the result in a UFTable; only the first cell of its DataTable is
            // read later.
            UFTable saleCost = dao.findTable(sql);
            #endregion

            //其他出库成本:明细联查
            #region[ 其他出库成本 ]

            strWhere = FirstLayerWhereSql(queryParameters, "ST1024", out strWhereTemp);

            // Rows whose source voucher type is null are kept by an explicit is-null test, because
            // comparing null with not in yields unknown and would drop them. Rows whose source
            // type is one of the four listed ids are excluded.
            sql = @"select   isnull(sum(isnull(rdrecord_b.amount,0)+isnull(dispatchadjust,0)),0) othercost 
                    from     st_rdrecord_b rdrecord_b 
                             inner join st_rdrecord as rdrecord on rdrecord_b.idrdrecorddto=rdrecord.id " + strWhereTemp +
                @" where    idvouchertype='21ea9921-40c1-46eb-bf55-2df64c7cddfb' 
                             and rdrecord.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61'  
                             and ( rdrecord_b.idsourcevouchertype is null 
                             or (not rdrecord_b.idsourcevouchertype is null 
                             and  rdrecord_b.idsourcevouchertype not in ('9cde6b76-266c-47f3-aaf6-347d3b23f10b',
                                  '6D6FB7AD-D9B3-4AFA-81F5-527EF430927E','30B3E62A-9EB0-4D81-87A6-49EA5F1F5891',
                                  '8BA2C1C7-7B7C-4276-8657-44535F2BB419'))) and " + strWhere + GetVoucherSysBeginDate("ST1024");

            UFTable otherCost = dao.findTable(sql);
            #endregion

            //费用性支出合计:明细联查
            #region [ 费用性支出合计 ]

            strWhere = FirstLayerWhereSql(queryParameters, "CS02", out strWhereTemp);

            // Sums line taxamount for expense items whose type is one of three listed ids, or a
            // fourth id when isapportion is 0. Although the item tables are left joined, a line
            // with no matching item has a null expensetype and fails this filter. No begin-date
            // fragment is added here or in the next block.
            sql = @"select   isnull(sum(expensevoucher_b.taxamount),0) expense 
                    from     cs_expensevoucher_b expensevoucher_b
                             inner join cs_expensevoucher as ExpenseVoucherDTO on expensevoucher_b.idexpensevoucherdto= ExpenseVoucherDTO.id
                             left join aa_expenseitem_ext as expenseitem on expensevoucher_b.idexpenseitem = expenseitem.id
                             left join aa_expenseitem as expense on expense.id = expenseitem.id " + strWhereTemp + @" where    ExpenseVoucherDTO.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61'
                             and (expense.expensetype in ('3a58ceea-4964-49b0-92be-1e2affa73910','bfe9ca03-194a-4f29-9e03-c2ff2430f022','D79B1476-5FA9-4110-ABD4-D7E9CBB8ED66')
                             or (expense.expensetype='fb7d3a96-d4d6-42b0-b53e-ccc2474faf40' 
                             and isapportion=0)) and " + strWhere;

            UFTable expense = dao.findTable(sql);
            #endregion

            //支出合计:明细联查
            #region [ 支出合计 ]

            strWhere = FirstLayerWhereSql(queryParameters, "ARAP01", out strWhereTemp);

            // Sums allowances from arap_receivepayment rows with isreceiveflag = 1 in the same
            // voucher state used by the other blocks.
            sql = @"select   isnull(sum(arap.allowances),0) otherexpense 
                    from     arap_receivepayment arap " + strWhereTemp + @" where    arap.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' 
                             and arap.isreceiveflag=1 and " + strWhere;
            UFTable otherExpense = dao.findTable(sql);
            #endregion

            //配送费成本:明细联查
            #region[ 配送费成本 ]
            strWhere = FirstLayerWhereSql(queryParameters, "ST1025", out strWhereTemp);

            // Same shape as the stock sale-cost query but with another voucher type and code
            // ST1025; it runs last, yet its value fills the distriCost column right after
            // salecost.
            sql = @"select   isnull(sum(isnull(rdrecord_b.amount,0)+isnull(dispatchadjust,0)),0) 
                        from     st_rdrecord_b rdrecord_b 
		                         inner join st_rdrecord as rdrecord on rdrecord_b.idrdrecorddto=rdrecord.id " + strWhereTemp +
                " where    idvouchertype='CE55890B-19DE-45B7-969D-99CAEB47A050' " + @"
                                 and rdrecord.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + strWhere + GetVoucherSysBeginDate("ST1025");
            UFTable distributeCost = dao.findTable(sql);
            #endregion

            // LoadDataRow below fills columns by position, so this column order and the value
            // array must change together.
            dataTable.Columns.Add("__x", typeof(decimal));
            dataTable.Columns.Add("salecost", typeof(decimal));
            dataTable.Columns.Add("distriCost", typeof(decimal));
            dataTable.Columns.Add("othercost", typeof(decimal));
            dataTable.Columns.Add("expense", typeof(decimal));
            dataTable.Columns.Add("otherexpense", typeof(decimal));

            // Passing true adds the row and accepts it, leaving it Unchanged; the string "1" is
            // converted to the decimal column type. Indexing Rows[0][0] works because each
            // aggregate statement returns exactly one row.
            dataTable.LoadDataRow(new object[] { "1", saleCost.DataTable.Rows[0][0], distributeCost.DataTable.Rows[0][0],
                otherCost.DataTable.Rows[0][0], expense.DataTable.Rows[0][0], otherExpense.DataTable.Rows[0][0] }, true);

            return dataTable;
        }

        /// <summary>
        /// 销售成本:明细查询
        /// </summary>
        public DataTable SaleDispatchQuery(Dictionary<string, Object> queryParameters)
        {
            string strWhereTemp = "";

            string sql = string.Empty;
            string strWhere = null;

            // Makes the same choice as Query so the breakdown reads the same source as the
            // sale-cost total, with conditions from SecondLayerWhereSql and a permission fragment
            // appended.
            if (IsSAWorkflow() == true)
            {
                strWhere = SecondLayerWhereSql(queryParameters, "ST1021", out strWhereTemp);

                sql = @"select   inventory.id as idinventory,
                                 inventory.code as inventorycode,
                                 inventory.name as inventory,
                                 sum(isnull(rdrecord_b.amount,0) + isnull(rdrecord_b.dispatchadjust,0)) as amount
                        from     st_rdrecord_b as rdrecord_b
                                 inner join aa_inventory as inventory on rdrecord_b.idinventory = inventory.id
                                 inner join st_rdrecord as rdrecord on rdrecord_b.idrdrecorddto = rdrecord.id " + strWhereTemp
                    + @" where    rdrecord.idvouchertype = 'bb007f33-c0f0-4a19-8588-1e0e314d1f56' " + @"
                                 and rdrecord.voucherstate = 'cb61249f-8222-44e0-b177-61fbc108ab61' and " + strWhere +
                                      GetSaleDispatchAuthSql() + GetVoucherSysBeginDate("ST1021") + @"
                        group by inventory.id,
                                 inventory.code,
                                 inventory.name 
                        order by amount desc ";
            }
            else
            {
                strWhere = SecondLayerWhereSql(queryParameters, "SA04", out strWhereTemp);

                // Delivery-line version grouped by inventory; it also wraps the sum in isnull and
                // keeps the islaborcost = 0 exclusion used in Query.
                sql = @"select   inventory.id as idinventory,
                                  inventory.code as inventorycode,
                                  inventory.name as inventory,
                                  isnull(sum(isnull(costamount,0) + isnull(adjustamount,0)),0) as amount
                         from     sa_saledelivery_b saledeliverydetaildto
                                  inner join sa_saledelivery saledelivery on saledeliverydetaildto.idsaledeliverydto = saledelivery.id
                                  inner join aa_inventory as inventory on saledeliverydetaildto.idinventory = inventory.id " + strWhereTemp +
                    @" where    saledelivery.voucherstate = 'cb61249f-8222-44e0-b177-61fbc108ab61' " + @"
                                  and inventory.islaborcost=0 and " + strWhere + GetSaleAuthSql() + GetVoucherSysBeginDate("SA04") + @"
                         group by inventory.id,
                                  inventory.code,
                                  inventory.name
                         order by amount desc ";
            }
            // findDataTable returns the table directly, one row per inventory; when no lines
            // match, the table has no rows.
            DataTable result = dao.findDataTable(sql);

            return result;
        }

        /// <summary>
        /// 配送费成本:联查明细查询
        /// </summary>
        /// <returns name = "dataTable">数据表</returns> 
        public DataTable DistriCostQuery(Dictionary<string, Object> queryParameters)
        {
            string strWhereTemp = "";
            // Uses the ST1025 code and the distribution voucher type from the matching block in
            // Query, with conditions from SecondLayerWhereSql and a distribution permission
            // fragment; rows come back one per inventory, largest amount first.
            string strWhere = SecondLayerWhereSql(queryParameters, "ST1025", out strWhereTemp);

            string sql = string.Empty;

            sql = @"select   inventory.id as idinventory,
                                 inventory.code as inventorycode,
                                 inventory.name as inventory,
                                 sum(isnull(rdrecord_b.amount,0) + isnull(rdrecord_b.dispatchadjust,0)) as amount
                        from     st_rdrecord_b as rdrecord_b
                                 inner join aa_inventory as inventory on rdrecord_b.idinventory = inventory.id
                                 inner join st_rdrecord as rdrecord on rdrecord_b.idrdrecorddto = rdrecord.id " + strWhereTemp
          + @" where    rdrecord.idvouchertype = 'CE55890B-19DE-45B7-969D-99CAEB47A050' " + @"
                                 and rdrecord.voucherstate = 'cb61249f-8222-44e0-b177-61fbc108ab61' and " + strWhere +
                                      GetDistriCostVoucherAuthSql() + GetVoucherSysBeginDate("ST1025") + @"
                        group by inventory.id,
                                 inventory.code,
                                 inventory.name 
                        order by amount desc ";

            DataTable result = dao.findDataTable(sql);

            return result;
        }

        /// <summary>
        /// 其他出库成本:联查明细查询
        /// </summary>
        /// <returns name = "dataTable">数据表</returns> 
        public DataTable OtherDispatchQuery(Dictionary<string, Object> queryParameters)
        {
            string strWhereTemp = "";
            string strWhere = SecondLayerWhereSql(queryParameters, "ST1024", out strWhereTemp);

            string sql = string.Empty;
            // Repeats Query's other-outbound filters, keeping null source types and excluding the
            // four listed ones, then groups by inventory. Here the begin-date fragment comes
            // before the permission fragment, so each must be a complete clause that can follow
            // the other.
            sql = @"select   inventory.id as idinventory,
                                    inventory.code as inventorycode,
                                    inventory.name as inventory,
                                    sum(isnull(rdrecord_b.amount,0) + isnull(rdrecord_b.dispatchadjust,0)) as amount
                           from     st_rdrecord_b as rdrecord_b
                                    inner join aa_inventory as inventory on rdrecord_b.idinventory = inventory.id
                                    inner join st_rdrecord as rdrecord on rdrecord_b.idrdrecorddto = rdrecord.id "
                   + strWhereTemp + @" where    idvouchertype = '21ea9921-40c1-46eb-bf55-2df64c7cddfb' " + @"
                                    and rdrecord.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' 
                                    and (rdrecord_b.idsourcevouchertype is null  
                                    or (not rdrecord_b.idsourcevouchertype is null  
                                    and rdrecord_b.idsourcevouchertype not in ('9cde6b76-266c-47f3-aaf6-347d3b23f10b',
                                        '6D6FB7AD-D9B3-4AFA-81F5-527EF430927E','30B3E62A-9EB0-4D81-87A6-49EA5F1F5891',
                                       '8BA2C1C7-7B7C-4276-8657-44535F2BB419'))) and " + strWhere + GetVoucherSysBeginDate("ST1024")
                    + GetOtherDispatchAuthSql() + @"
                           group by inventory.id,
                                    inventory.code,
                                    inventory.name
                           order by amount desc ";
            DataTable result = dao.findDataTable(sql);

            return result;
        }

        /// <summary>
        /// 费用性支出合计:明细查询
        /// </summary>
        public DataTable ExpenseQuery(Dictionary<string, Object> queryParameters)
        {
            string strWhereTemp = "";
            string strWhere = SecondLayerWhereSql(queryParameters, "CS02", out strWhereTemp);

            string sql = string.Empty;

            // Groups expense lines by the level-one expense item columns of aa_expenseitem_ext,
            // using the same type and apportion filter as Query, largest total first. The sum of
            // taxamount has no isnull, so a group whose lines all lack taxamount yields null.
            sql = @"select   expenseitem.expenseitemid_lev1 as idexpenseitem_lev1,
                                    expenseitem.expenseitemname_lev1 as expenseitemname_lev1,
                                    expenseitem.expenseitemcode_lev1 as expenseitemcode_lev1,
                                    sum(detail.taxamount) as detailtaxamount
                           from     cs_expensevoucher_b as detail
                                    left join aa_expenseitem_ext as expenseitem on detail.idexpenseitem = expenseitem.id
                                    left join aa_expenseitem as expense on expense.id = expenseitem.id
                                    left join cs_expensevoucher as ExpenseVoucherDTO on detail.idexpensevoucherdto = ExpenseVoucherDTO.id " +
                            strWhereTemp + @" where    ExpenseVoucherDTO.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' " + @"
                                    and (expense.expensetype in ('3a58ceea-4964-49b0-92be-1e2affa73910','bfe9ca03-194a-4f29-9e03-c2ff2430f022','D79B1476-5FA9-4110-ABD4-D7E9CBB8ED66')
                                    or (expense.expensetype='fb7d3a96-d4d6-42b0-b53e-ccc2474faf40' 
                                    and isapportion=0)) and " + strWhere + GetExpenseAuthSql() + @"
                           group by expenseitem.expenseitemid_lev1,
                                    expenseitem.expenseitemname_lev1,
                                    expenseitem.expenseitemcode_lev1
                           order by detailtaxamount desc ";

            DataTable result = dao.findDataTable(sql);

            return result;
        }

        #endregion

    }
}
