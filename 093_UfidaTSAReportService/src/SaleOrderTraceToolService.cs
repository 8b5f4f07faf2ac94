/*
 * Answers the trace report's requests. Each trace line (sales, purchase, product, supply,
 * consignment, consignment issuance and other stock) has two methods: an Infor method that runs
 * one fixed query, and a Voucher method that selects voucher queries by type id. The Voucher
 * methods build a map from voucher type id to query object, leaving some entries out based on
 * system settings, and pass it to FindVoucher, which runs the requested queries and merges their
 * rows into one table. Every result then goes through GetTableByPage, which sorts the whole table
 * in memory and returns one page along with page and row counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SA.Report.Interface;
using P = Ufida.T.SA.DTO.VoucherType;
using V = Ufida.T.SA.DTO.VoucherType;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// Holds no fields, so each call builds its own query objects and nothing carries over from one
    /// request to the next.
    /// </summary>
    public class SaleOrderTraceToolService : ISaleOrderTraceToolService
    {
        /// <summary>
        /// 获取下级营销组织的SQL
        /// </summary>
        public string GetChildMarketingOrganSql(string fieldName, string where, SearchPlanInfo searchPlanInfo)
        {
            // Passes the arguments straight through to the shared helper, so the SQL text comes
            // entirely from it.
            return SASqlHelper.GetChildMarketingOrganSql(fieldName, where, searchPlanInfo);            
        }

        /// <summary>
        /// 查询销售线数据
        /// </summary>
        public DataTable FindSaleInfor(Dictionary<string, object> queryParameters, int pageSize, int pageIndex, out int pageCount, out int totalCount, string orderFields)
        {
            // The full result set is fetched first. Sorting and paging then happen in memory in
            // GetTableByPage, not in the query.
            SaleInforQuery saleQuery = new SaleInforQuery();
            DataTable dt = saleQuery.Query(queryParameters);
            return GetTableByPage(dt, pageSize, pageIndex, out pageCount, out totalCount,orderFields);
        }

        /// <summary>
        /// 查询销售线单据数据
        /// </summary>
        public DataTable FindSaleVoucher(string VoucherTypeIds, Dictionary<string, object> queryParameters, int pageSize, int pageIndex, out int pageCount, out int totalCount, string orderFields)
        {
            // The map is rebuilt on every call, so the workflow setting is read afresh each time.
            // Dictionary.Add throws on a repeated key, so each voucher type id may appear only
            // once here.
            Dictionary<object, ISaleOrderTraceQuery> voucherQuerys = new Dictionary<object, ISaleOrderTraceQuery>();
            voucherQuerys.Add(V.SaleOrder.ID, new SaleOrderTraceSaleOrderQuery());
            voucherQuerys.Add(V.SaleDelivery.ID, new SaleOrderTraceSaleDeliveryQuery());
            voucherQuerys.Add(V.SaleInvoice.ID, new SaleOrderTraceSaleInvoiceQuery());
            // With the sales workflow on, the SaleOut entry is left out. A request naming its id
            // then finds no match and returns no rows for it, without any error.
            if (!SASqlHelper.IsSAWorkFlow())
                voucherQuerys.Add(V.SaleOut.ID, new SaleOrderTraceSaleOutQuery());
           
            // Entries from here on are registered whatever the workflow setting is.
            voucherQuerys.Add(V.IncomeVoucher.ID, new SaleOrderTraceIncomeVoucherQuery());
            // The expense key uses a sales-specific query class here. The purchase line registers
            // the same key with a different class, so the same id gives different rows depending
            // on which line is asked.
            voucherQuerys.Add(V.ExpenseVoucher.ID, new SATraceExpenseQuery());
            voucherQuerys.Add(V.ArapReceive.ID, new SaleOrderTraceArapReciveQuery());
            voucherQuerys.Add(V.ArapReciveToPayment.ID, new SaleOrderTraceArapReciveToPaymentQuery());
            voucherQuerys.Add(V.ArapPreReciveToRecive.ID, new SaleOrderTraceArapPreReciveToReciveQuery());
            voucherQuerys.Add(V.ArapReciveToRecive.ID, new SaleOrderTraceArapReciveToReciveQuery());

            // A null result means no query ran, either because no requested id matched or because
            // the map was empty. That case is turned into an empty table with zero counts instead
            // of being paged.
            DataTable dt = FindVoucher(VoucherTypeIds, voucherQuerys, queryParameters);
            if (dt != null)
                return GetTableByPage(dt, pageSize, pageIndex, out pageCount, out totalCount, orderFields);
            else
            {
                // Both out parameters must be assigned on this path too, so they are set to zero
                // here.
                pageCount = 0;
                totalCount = 0;
                return new DataTable();
            }
        }

        /// <summary>
        /// 查询采购线数据
        /// </summary>
        public DataTable FindPurchaseInfor(Dictionary<string, object> queryParameters, int pageSize, int pageIndex, out int pageCount, out int totalCount, string orderFields)
        {
            // Same flow as FindSaleInfor: one query, then in-memory sorting and paging.
            PurchaseInforQuery purchaseQuery = new PurchaseInforQuery();
            DataTable dt = purchaseQuery.Query(queryParameters);
            return GetTableByPage(dt, pageSize, pageIndex, out  pageCount, out  totalCount, orderFields);
        }

        public bool IsStdIERP()
        {
            // The setting counts as on only when it equals the exact string "1". Any other value,
            // including an empty one, gives false.
            bool IsStdIERP = MetaDataProcessor.GetProperty("SM", "StdIERP") == "1";
            return IsStdIERP;
        }

        /// <summary>
        /// 查询采购线单据数据
        /// </summary>
        public DataTable FindPurchaseVoucher(string VoucherTypeIds, Dictionary<string, object> queryParameters, int pageSize, int pageIndex, out int pageCount, out int totalCount, string orderFields)
        {
            Dictionary<object, ISaleOrderTraceQuery> voucherQuerys = new Dictionary<object, ISaleOrderTraceQuery>();

            // This is the same check as IsStdIERP, repeated inline. When the flag is on, the
            // requisition query is left out of the map.
            bool IsStdIERP = MetaDataProcessor.GetProperty("SM", "StdIERP") == "1";
            
            if (!IsStdIERP) 
            {                
                // Added first so that, if the map is enumerated in insertion order, the
                // requisition rows come before the order rows.
                voucherQuerys.Add(V.PurchaseRequisition.ID, new SaleOrderTracePurchaseRequisitionQuery());
            }

            voucherQuerys.Add(V.PurchaseOrder.ID, new SaleOrderTracePurchaseOrderQuery());
            voucherQuerys.Add(V.PurchaseArrival.ID, new SaleOrderTracePurchaseArrivalQuery());
            voucherQuerys.Add(V.PurchaseInvoice.ID, new SaleOrderTracePurchaseInvoiceQuery());
            // Mirrors the sales line: with the purchase workflow on, the receive query is not
            // available for this line.
            if (!SASqlHelper.IsPUWorkFlow())
                voucherQuerys.Add(V.PurchaseReceive.ID, new SaleOrderTracePurchaseReceiveQuery());
            voucherQuerys.Add(V.ExpenseVoucher.ID, new SaleOrderTraceExpenseQuery());
            voucherQuerys.Add(V.ArapPayment.ID, new SaleOrderTraceArapPaymentQuery());

            // The receive-to-payment key is shared with the sales line, but here it maps to a
            // payment-to-receive query class.
            voucherQuerys.Add(V.ArapReciveToPayment.ID, new SaleOrderTraceArapPaymentToReciveQuery());
            voucherQuerys.Add(V.ArapPrePaymentToPayment.ID, new SaleOrderTraceArapPrePaymentToPayment());
            voucherQuerys.Add(V.ArapPaymentToPayment.ID, new SaleOrderTraceArapPaymentToPayment());

            DataTable dt = FindVoucher(VoucherTypeIds, voucherQuerys, queryParameters);
            if (dt != null)
                return GetTableByPage(dt, pageSize, pageIndex, out  pageCount, out totalCount, orderFields);
            else
            {
                pageCount = 0;
                totalCount = 0;
                return new DataTable();
            }
        }

        /// <summary>
        /// 查询成品线数据
        /// </summary>
        public DataTable FindProductInfor(Dictionary<string, object> queryParameters, int pageSize, int pageIndex, out int pageCount, out int totalCount, string orderFields)
        {
            // Same flow as the other Infor methods, applied to the product line's query.
            ProductInforQuery productQuery = new ProductInforQuery();
            DataTable dt = productQuery.Query(queryParameters);
            return GetTableByPage(dt, pageSize, pageIndex, out  pageCount, out totalCount,orderFields);
        }

        /// <summary>
        /// 查询成品线单据数据
        /// </summary>
        public DataTable FindProductVoucher(string VoucherTypeIds, Dictionary<string, object> queryParameters, int pageSize, int pageIndex, out int pageCount, out int totalCount, string orderFields)
        {
            Dictionary<object, ISaleOrderTraceQuery> voucherQuerys = new Dictionary<object, ISaleOrderTraceQuery>();
            // The product line offers only these two voucher types. Any other requested id is
            // ignored.
            voucherQuerys.Add(V.ProductReceive.ID, new SaleOrderTraceProductReceiveQuery());
            voucherQuerys.Add(V.ManufactureOrder.ID, new SaleOrderTraceManufactureOrderQuery());

            DataTable dt = FindVoucher(VoucherTypeIds, voucherQuerys, queryParameters);
            if (dt != null)
                return GetTableByPage(dt, pageSize, pageIndex, out  pageCount, out totalCount, orderFields);
            else
            {
                pageCount = 0;
                totalCount = 0;
                return new DataTable();
            }
        }

        /// <summary>
        /// 查询供应链数据
        /// </summary>
        public DataTable FindSupplyInfor(Dictionary<string, object> queryParameters, int pageSize, int pageIndex, out int pageCount, out int totalCount, string orderFields)
        {
            // Same flow as the other Infor methods, applied to the supply line's query.
            SupplyInforQuery supplyQuery = new SupplyInforQuery();
            DataTable dt = supplyQuery.Query(queryParameters);
            return GetTableByPage(dt, pageSize, pageIndex, out  pageCount, out totalCount, orderFields);
        }

        /// <summary>
        /// 查询供应链线单据数据
        /// </summary>
        public DataTable FindSupplyVoucher(string VoucherTypeIds, Dictionary<string, object> queryParameters, int pageSize, int pageIndex, out int pageCount, out int totalCount, string orderFields)
        {
            Dictionary<object, ISaleOrderTraceQuery> voucherQuerys = new Dictionary<object, ISaleOrderTraceQuery>();

            // The only entry on this line, so an empty id list or "1" runs just this query.
            voucherQuerys.Add(V.MaterialDispatch.ID, new SaleOrderTraceMaterialDispatchQuery());

            DataTable dt = FindVoucher(VoucherTypeIds, voucherQuerys, queryParameters);
            if (dt != null)
                return GetTableByPage(dt, pageSize, pageIndex, out  pageCount, out totalCount, orderFields);
            else
            {
                pageCount = 0;
                totalCount = 0;
                return new DataTable();
            }
        }

        /// <summary>
        /// 查询销售委外线数据
        /// </summary>
        public DataTable FindConsignInfor(Dictionary<string, object> queryParameters, int pageSize, int pageIndex, out int pageCount, out int totalCount, string orderFields)
        {
            // Same flow as the other Infor methods, applied to the consignment line's query.
            ConsignInforQuery query = new ConsignInforQuery();
            DataTable dt = query.Query(queryParameters);
            return GetTableByPage(dt, pageSize, pageIndex, out  pageCount, out totalCount, orderFields);
        }

        /// <summary>
        /// 查询销售委外线单据数据
        /// </summary>
        public DataTable FindConsignVoucher(string VoucherTypeIds, Dictionary<string, object> queryParameters, int pageSize, int pageIndex, out int pageCount, out int totalCount, string orderFields)
        {
            Dictionary<object, ISaleOrderTraceQuery> voucherQuerys = new Dictionary<object, ISaleOrderTraceQuery>();

            voucherQuerys.Add(V.ConsignManufactureOrder.ID, new SaleOrderTraceConsignManufactureOrderQuery());
            voucherQuerys.Add(V.DelegateReceiveVoucher.ID, new SaleOrderTraceDelegateReceiveQuery());
            voucherQuerys.Add(V.ConsignManufactureSettleVoucher.ID, new SaleOrderTraceConsignManufactureSettleVoucherQuery());
            // The payment key is reused from the purchase line but mapped to a
            // consignment-specific query. Maps are per method, so the two do not clash.
            voucherQuerys.Add(V.ArapPayment.ID, new SaleOrderTraceConsignArapPaymentQuery());

            DataTable dt = FindVoucher(VoucherTypeIds, voucherQuerys, queryParameters);
            if (dt != null)
                return GetTableByPage(dt, pageSize, pageIndex, out  pageCount, out totalCount, orderFields);
            else
            {
                pageCount = 0;
                totalCount = 0;
                return new DataTable();
            }
        }

        /// <summary>
        /// 查询委外发料线数据
        /// </summary>
        public DataTable FindConsignIssuanceInfor(Dictionary<string, object> queryParameters, int pageSize, int pageIndex, out int pageCount, out int totalCount, string orderFields)
        {
            // Same flow as the other Infor methods, applied to the consignment issuance line's
            // query.
            ConsignIssuanceInforQuery query = new ConsignIssuanceInforQuery();
            DataTable dt = query.Query(queryParameters);
            return GetTableByPage(dt, pageSize, pageIndex, out  pageCount, out totalCount, orderFields);
        }

        /// <summary>
        /// 查询委外发料线单据数据
        /// </summary>
        public DataTable FindConsignIssuanceVoucher(string VoucherTypeIds, Dictionary<string, object> queryParameters, int pageSize, int pageIndex, out int pageCount, out int totalCount, string orderFields)
        {
            Dictionary<object, ISaleOrderTraceQuery> voucherQuerys = new Dictionary<object, ISaleOrderTraceQuery>();

            // Single-entry map, as on the supply line.
            voucherQuerys.Add(V.DelegateDispatchVoucher.ID, new SaleOrderTraceDelegateDispatchVoucherQuery());

            DataTable dt = FindVoucher(VoucherTypeIds, voucherQuerys, queryParameters);
            if (dt != null)
                return GetTableByPage(dt, pageSize, pageIndex, out  pageCount, out totalCount, orderFields);
            else
            {
                pageCount = 0;
                totalCount = 0;
                return new DataTable();
            }
        }

        /// <summary>
        /// 查询其它出入线数据
        /// </summary>
        public DataTable FindOtherStockInfor(Dictionary<string, object> queryParameters, int pageSize, int pageIndex, out int pageCount, out int totalCount, string orderFields)
        {
            // Same flow as the other Infor methods, applied to the other-stock line's query.
            OtherStockInforQuery query = new OtherStockInforQuery();
            DataTable dt = query.Query(queryParameters);
            return GetTableByPage(dt, pageSize, pageIndex, out  pageCount, out totalCount, orderFields);
        }

        /// <summary>
        /// 查询其它出入线单据数据
        /// </summary>
        public DataTable FindOtherStockVoucher(string VoucherTypeIds, Dictionary<string, object> queryParameters, int pageSize, int pageIndex, out int pageCount, out int totalCount, string orderFields)
        {
            Dictionary<object, ISaleOrderTraceQuery> voucherQuerys = new Dictionary<object, ISaleOrderTraceQuery>();
	        voucherQuerys.Add(V.OtherDispatchVoucher.ID, new SaleOrderTraceOtherDispatchQuery());
            voucherQuerys.Add(V.OtherReceive.ID, new SaleOrderTraceOtherReceiveQuery());
            // This key is a literal string rather than a type's ID property. It matches only when
            // the caller sends exactly this text in the id list.
            voucherQuerys.Add("9CDE6B76-266C-47F3-AAF6-347D3B23F10B", new SaleOrderTraceOtherStockQuery());

            DataTable dt = FindVoucher(VoucherTypeIds, voucherQuerys, queryParameters);
            if (dt != null)
                return GetTableByPage(dt, pageSize, pageIndex, out  pageCount, out totalCount, orderFields);
            else
            {
                pageCount = 0;
                totalCount = 0;
                return new DataTable();
            }
        }


        /// <summary>
        /// Runs the selected queries against the same parameters and returns one merged table, or
        /// null when none ran. The schema of the first collected table defines the columns of the
        /// result.
        /// </summary>
        DataTable FindVoucher(
            string VoucherTypeIds,
            Dictionary<object, ISaleOrderTraceQuery> voucherQuerys
            , Dictionary<string, object> queryParameters)
        {
            List<DataTable> dtVouchers = new List<DataTable>();
       
            // An empty string or "1" means "all types" and runs every query in the map. Anything
            // else is treated as a comma-separated list of ids.
            if (VoucherTypeIds != string.Empty && VoucherTypeIds != "1")
            {
                // Ids are used exactly as split, so the spaces around commas stay part of each id.
                string[] voucherTypeArr = GetVoucherTypes(VoucherTypeIds);
                for (int i = 0; i < voucherTypeArr.Length; i++)
                {
                    ISaleOrderTraceQuery voucherQuery;
                    // Ids are looked up with the dictionary's default equality. Unknown ids are
                    // skipped silently, and a repeated id runs its query again, so its rows appear
                    // twice.
                    if (voucherQuerys.TryGetValue(voucherTypeArr[i], out voucherQuery))
                    {
                        dtVouchers.Add(voucherQuery.Query(queryParameters));
                    }
                }
            }
            else
            {
                // Runs every registered query, with no check for whether the caller is interested
                // in it.
                foreach (ISaleOrderTraceQuery voucherQuery in voucherQuerys.Values)
                {
                    dtVouchers.Add(voucherQuery.Query(queryParameters));
                }
            }

            //将结果合并
            if (dtVouchers.Count > 0)
            {
                // The first table is modified in place and returned; later tables are copied into
                // it.
                DataTable dt = dtVouchers[0];
                for (int i = 1; i < dtVouchers.Count; i++)
                {
                    DataTable temp = dtVouchers[i];
                    foreach (DataRow dr in temp.Rows)
                    {
                        DataRow drNew = dt.NewRow();
                        // Only the first table's columns are copied. Extra columns in later tables
                        // are dropped, and a later table that lacks one of these columns makes the
                        // DataRow indexer throw.
                        foreach (DataColumn dc in dt.Columns)
                        {
                            drNew[dc.ColumnName] = dr[dc.ColumnName];
                        }
                        dt.Rows.Add(drNew);
                    }
                }
                return dt;
            }
            else
            {
                // Reached when no table was collected. The callers treat this as an empty result.
                return null;
            }
        }

        /// <summary>
        /// Plain comma split with no trimming. A trailing comma adds an empty id, which then finds
        /// no match.
        /// </summary>
        private string[] GetVoucherTypes(string VoucherTypeIds)
        {
            string[] voucherTypeArr = VoucherTypeIds.Split(',');

            return voucherTypeArr;
        }

        /// <summary>
        /// Exposes the sales workflow flag that FindSaleVoucher uses to decide on the SaleOut
        /// query.
        /// </summary>
        public bool IsSAWorkFlow()
        {
            return SASqlHelper.IsSAWorkFlow();
        }

        /// <summary>
        /// Exposes the purchase workflow flag that FindPurchaseVoucher uses to decide on the
        /// receive query.
        /// </summary>
        public bool IsPUWorkFlow()
        {
            return SASqlHelper.IsPUWorkFlow();
        }

        /// <summary>
        /// Sorts the whole table by orderFields and returns the rows of one zero-based page.
        /// totalCount is the number of rows and pageCount is that number divided by pageSize,
        /// rounded up.
        /// </summary>
        private DataTable GetTableByPage(DataTable dt, int pageSize, int pageIndex, out int pageCount, out int totalCount, string orderFields)
        {
            //1、工作表为源表的clone，无数据
            //2、对源表进行排序
            DataTable orderTable = dt.Clone();
            // An empty filter selects every row, and orderFields is a DataTable sort expression.
            // The sorted rows are imported into the clone so that the page can be cut by index.
            DataRow[] orderRows = dt.Select(string.Empty, orderFields);
            for (int i = 0; i < orderRows.Length; i++)
            {
                orderTable.ImportRow(orderRows[i]);
            }

            // totalCount is assigned before the pageSize check, so a page size of zero or below
            // still throws before pageCount is set.
            totalCount = orderTable.Rows.Count;
            if (pageSize <= 0) throw new Exception("pagesize da yu 0");
            // Rounds up so that a partial last page counts. Example: 23 rows with pageSize 10
            // gives 2.3, which rounds up to 3 pages.
            pageCount = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(totalCount * 1.0 / pageSize * 1.0)));
            // Out-of-range page numbers are clamped, not rejected. A negative index gives the
            // first page, and an index past the end gives the last page, or 0 when there are no
            // rows.
            if (pageIndex < 0)
            {
                pageIndex = 0;
            }
            else if (pageIndex > pageCount - 1)
            {
                if (pageCount == 0)
                    pageIndex = 0;
                else
                    pageIndex = pageCount - 1;
            }
            //3、计算beginIndex,endIndex
            int bugIndex = pageIndex * pageSize;
            // The end index is capped at the last row. Example: 23 rows, pageSize 10, pageIndex 2
            // gives start 20 and end 29, capped to 22, so the page holds 3 rows.
            int endIndex = bugIndex + pageSize - 1;
            if (endIndex > totalCount - 1)
                endIndex = totalCount - 1;
            //4、添加需要的行
            DataTable pageTable = orderTable.Clone();
            // With no rows, start is 0 and end is -1, so the loop does not run and an empty table
            // with the source's columns is returned.
            for (int i = bugIndex; i <= endIndex; i++)
            {
                pageTable.ImportRow(orderTable.Rows[i]);
            }
            return pageTable;
        }
    }
}
