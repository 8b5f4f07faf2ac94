/*
 * Lists outsourced inbound stock record lines whose source line is an outsourced order line
 * reached through the trace table, for the selected sale orders. The constructor maps the shared
 * column template onto the RDRecord aliases and the Amount column. Query adds the sale-order,
 * unaudited and voucher-type filters before FindDetailTable runs the SQL.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Dal;
using System.Data;

using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售订单追踪报表_委外入库单BRO
    /// </summary>
    public class SaleOrderTraceDelegateReceiveQuery : SaleOrderTraceConsignQuery
    {
        public SaleOrderTraceDelegateReceiveQuery() {
            this.headerRoleName = "RDRecord";
            this.detailDTOName = "RDRecordDetailDTO";
            this.voucherType = VoucherType.DelegateReceiveVoucher.ToString();
            this.menuCode = "ST1003";
            // Makes GetSelectFields read Amount from the stock line in place of OrigTaxAmount.
            this.origTaxAmountName = "Amount";
        }

        /// <summary>
        /// 报表的查询方法
        /// </summary>
        /// <param name="queryParameters">参数表</param>
        /// <returns></returns>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            string selectFields = GetSelectFields();
            
            List<string> whereStrList=new List<string>();

            string saleOrderInWhere="";
            saleOrderInWhere = GetSaleOrderInWhereString(queryParameters);

            whereStrList.Add(saleOrderInWhere);

            string unAuditWhere = string.Empty;
            // The inherited GetUnAuditWhereString is used as is, so its result becomes a separate
            // AND term.
            unAuditWhere = GetUnAuditWhereString(VoucherType.DelegateReceiveVoucher, this.headerRoleName, queryParameters);

            if (!string.IsNullOrEmpty(unAuditWhere))
            {
                whereStrList.Add(unAuditWhere);
            }
            //根据受托任务单构造委外入库单条件
            whereStrList.Add("[RDRecord].idVoucherType='D4BCB761-85B3-4F2B-9F8A-1B2A28C78AC6'");

            // The voucher-type filter added just before is always present, so whereOql is never
            // empty. FindDetailTable therefore always writes its WHERE with the not-null source
            // test.
            string whereOql=string.Join(" AND ",whereStrList.ToArray());

            return FindDetailTable(selectFields, whereOql);
        }

        /// <summary>
        /// 查找明细账数据
        /// </summary>
        /// <param name="selectFields"></param>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        private DataTable FindDetailTable(string selectFields, string whereOql)
        {
            // Inventory and unit come from the order line through the trace table, not from the
            // stock line. They are null when no trace row matches.
            string fromString = @"[ST_RDRecord_b] [RDRecordDetailDTO]
                        left join [ST_RDRecord] [RDRecord] on [RDRecord].id = [RDRecordDetailDTO].idRDRecordDTO
                        left join [MP_ConsignManufactureOrder_Trace] [Trace] on [Trace].idConsignManufactureOrderDetailDTO=[RDRecordDetailDTO].sourceVoucherDetailId
                        left join [MP_ConsignManufactureOrder_b] [ConsignManufactureOrderDetailDTO] on [ConsignManufactureOrderDetailDTO].id = [Trace].idConsignManufactureOrderDetailDTO
                        left join [AA_Inventory] Inventory on Inventory.id = [ConsignManufactureOrderDetailDTO].idInventory
                        left join [AA_Unit] BaseUnit on BaseUnit.id=[Inventory].idUnit";

            // distinct folds the repeated rows produced when one order line has several trace
            // rows.
            string sql = "select distinct " + selectFields + " from " + fromString;
            if (whereOql != string.Empty)
            {
                sql = sql + @" where [RDRecordDetailDTO].sourceVoucherDetailId is not null 
                          and " + whereOql;

            }


            // Runs the finished SQL and returns its rows unchanged.
            DBSession dbsession = DBSessionFactory.getDBSession();
            return dbsession.findDataTable(sql);
        }
    }
}
