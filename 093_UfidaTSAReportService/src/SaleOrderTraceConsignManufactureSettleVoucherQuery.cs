/*
 * Lists outsourced settlement lines whose source stock record line traces back to an outsourced
 * order line, for the selected sale orders. Constructor values drive the inherited
 * GetSelectFields, and Query gathers the sale-order and unaudited filters. FindDetailTable then
 * adds the joins and link tests before running the SQL.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Dal;
using System.Data;

using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售订单追踪报表_委外结算出库BRO
    /// </summary>
    public class SaleOrderTraceConsignManufactureSettleVoucherQuery : SaleOrderTraceConsignQuery
    {
        /// <summary>
        /// headerRoleName and detailDTOName must name aliases defined in FindDetailTable's from
        /// clause. The menu code and voucher type become literal column values on every row.
        /// </summary>
        public SaleOrderTraceConsignManufactureSettleVoucherQuery()
        {
            this.headerRoleName = "ConsignManufactureSettleVoucher";
            this.detailDTOName = "ConsignManufactureSettleVoucherDetailDTO";
            this.voucherType = VoucherType.ConsignManufactureSettleVoucher.Name;
            this.menuCode = "MP20";
        }

        /// <summary>
        /// 报表的查询方法
        /// </summary>
        /// <param name="queryParameters">参数表</param>
        /// <returns></returns>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            string selectFields = GetSelectFields();

            List<string> whereStrList = new List<string>();

            //获取销售订单过滤条件
            string saleOrderInWhere = GetSaleOrderInWhereString(queryParameters);

            whereStrList.Add(saleOrderInWhere);

            
            string unAuditWhere = string.Empty;
            unAuditWhere = GetUnAuditWhereString(VoucherType.ConsignManufactureSettleVoucher, this.headerRoleName, queryParameters);

            if (!string.IsNullOrEmpty(unAuditWhere))
            {
                whereStrList.Add(unAuditWhere);
            }
            
            string whereOql = string.Join(" AND ", whereStrList.ToArray());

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
            // Inventory and unit here come from the outsourced order line reached through the
            // trace table. They are null when a settlement line's stock line has no matching trace
            // row.
            string fromString = @"[MP_ConsignManufactureSettleVoucher_b] [ConsignManufactureSettleVoucherDetailDTO]
            left join [MP_ConsignManufactureSettleVoucher] [ConsignManufactureSettleVoucher] on [ConsignManufactureSettleVoucher].id = [ConsignManufactureSettleVoucherDetailDTO].idConsignManufactureSettleVoucherDTO
            left join [ST_RDRecord_b] [RDRecordDetailDTO] on [RDRecordDetailDTO].id = [ConsignManufactureSettleVoucherDetailDTO].sourceVoucherDetailId
            left join [ST_RDRecord] [RDRecord] on [RDRecord].id = [RDRecordDetailDTO].idRDRecordDTO
            left join [MP_ConsignManufactureOrder_Trace] [Trace] on [Trace].idConsignManufactureOrderDetailDTO=[RDRecordDetailDTO].sourceVoucherDetailId
            left join [MP_ConsignManufactureOrder_b] [ConsignManufactureOrderDetailDTO] on [ConsignManufactureOrderDetailDTO].id = [Trace].idConsignManufactureOrderDetailDTO
            left join [AA_Inventory] Inventory on Inventory.id = [ConsignManufactureOrderDetailDTO].idInventory
            left join [AA_Unit] [BaseUnit] on [BaseUnit].id=[Inventory].idUnit";
            // distinct folds the repeated rows produced when one order line has several trace
            // rows.
            string sql = "select distinct " + selectFields + " from " + fromString;
            if (whereOql != string.Empty)
            {
                // The not-null tests require a settlement line with a source stock line that
                // itself has a source line. They are added only with a non-empty filter, so an
                // empty filter would return unlinked lines as well.
                sql = sql + @" where [ConsignManufactureSettleVoucherDetailDTO].sourceVoucherDetailId is not null
                          and [RDRecordDetailDTO].sourceVoucherDetailId is not null
                          and " + whereOql;

            }


            // Runs the finished SQL and returns its rows unchanged.
            DBSession dbsession = DBSessionFactory.getDBSession();
            return dbsession.findDataTable(sql);
        }
    }
}
