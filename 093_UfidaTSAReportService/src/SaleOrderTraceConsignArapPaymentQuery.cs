/*
 * Lists payment voucher lines that trace back, through outsourced settlement lines and stock
 * record lines, to outsourced order lines for the selected sale orders. Query collects the select
 * columns and its filters and joins the filters with AND. It hands both strings to
 * FindDetailTable, which adds the join chain and the not-null link tests and then runs the SQL.
 * UnitName and Quantity come back as null, so only Amount carries a figure.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Ufida.T.EAP.Dal;
using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 协同委外结算出库的委外付款单BRO
    /// </summary>
    public class SaleOrderTraceConsignArapPaymentQuery : AbstractSaleOrderTraceQuery
    {
        /// <summary>
        /// 报表的查询方法
        /// </summary>
        /// <param name="queryParameters">参数表</param>
        /// <returns></returns>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            // Columns for payment voucher lines traced back through outsourced settlement lines.
            // MenuCode and VoucherType are fixed literals so each row names the voucher it links
            // to.
            string[] selectFieldArr ={
                                         "ArapReceivePaymentDetailDTO.ID as VoucherDetailID"
                                         ,"ArapReceivePayment.ID as VoucherID"
                                         ,"MenuCode='ARAP02'"
                                         ,"VoucherType='" + VoucherType.ArapPayment.Name + "'"
                                         ,"ArapReceivePayment.VoucherDate as VoucherDate"
                                         ,"ArapReceivePayment.Code as Code"
                                         ,"ArapReceivePaymentDetailDTO.DetailCode as InventoryCode"
                                         ,"ArapReceivePaymentDetailDTO.DetailName as InventoryName"
                                         ,"Inventory.specification as InventorySpecification"
                                         ,"ConsignManufactureSettleVoucherDetailDTO.FreeItem0 as FreeItem0"
                                         ,"ConsignManufactureSettleVoucherDetailDTO.FreeItem1 as FreeItem1"
                                         ,"ConsignManufactureSettleVoucherDetailDTO.FreeItem2 as FreeItem2"
                                         ,"ConsignManufactureSettleVoucherDetailDTO.FreeItem3 as FreeItem3"
                                         ,"ConsignManufactureSettleVoucherDetailDTO.FreeItem4 as FreeItem4"
                                         ,"ConsignManufactureSettleVoucherDetailDTO.FreeItem5 as FreeItem5"
                                         ,"ConsignManufactureSettleVoucherDetailDTO.FreeItem6 as FreeItem6"
                                         ,"ConsignManufactureSettleVoucherDetailDTO.FreeItem7 as FreeItem7"
                                         ,"ConsignManufactureSettleVoucherDetailDTO.FreeItem8 as FreeItem8"
                                         ,"ConsignManufactureSettleVoucherDetailDTO.FreeItem9 as FreeItem9"
                                         ,"Inventory.priuserdefnvc1 as InventoryPriuserdefnvc1"
                                         ,"Inventory.priuserdefdecm1 as InventoryPriuserdefdecm1"
                                         ,"Inventory.priuserdefnvc2 as InventoryPriuserdefnvc2"
                                         ,"Inventory.priuserdefdecm2 as InventoryPriuserdefdecm2"
                                         ,"Inventory.priuserdefnvc3 as InventoryPriuserdefnvc3"
                                         ,"Inventory.priuserdefdecm3 as InventoryPriuserdefdecm3"
                                         ,"Inventory.priuserdefnvc4 as InventoryPriuserdefnvc4"
                                         ,"Inventory.priuserdefdecm4 as InventoryPriuserdefdecm4"
                                         ,"Inventory.priuserdefnvc5 as InventoryPriuserdefnvc5"
                                         ,"Inventory.priuserdefdecm5 as InventoryPriuserdefdecm5"
                                         ,"null as UnitName"
                                         ,"null as Quantity"
                                         ,"isnull(ArapReceivePaymentDetailDTO.OrigCurrentAmount,0) as Amount"
                                     };

            // Filters are ANDed in list order. The sale-order filter and the IsReceiveFlag=0 test
            // are always added, so whereOql is never empty and FindDetailTable always writes its
            // WHERE.
            List<string> whereStrList = new List<string>();

            //获取销售订单过滤条件
            string saleOrderInWhere = GetSaleOrderInWhereString(queryParameters);

            whereStrList.Add(saleOrderInWhere);

            //构造收款标志条件
            string ReceiveFlagWhere = "ArapReceivePayment.IsReceiveFlag=0";
            whereStrList.Add(ReceiveFlagWhere);
            string unAuditWhere = string.Empty;
            // Calls the base version directly, so its result carries no " and " prefix. That suits
            // this code, because the result becomes its own list entry joined by " AND ".
            unAuditWhere = base.GetUnAuditWhereString(VoucherType.ArapPayment, "ArapReceivePayment", queryParameters);


            // An empty result is skipped so the join does not produce a doubled " AND ".
            if (!string.IsNullOrEmpty(unAuditWhere))
            {
                whereStrList.Add(unAuditWhere);
            }
            // Joined with plain " AND " and no outer parentheses, so the result is pasted after
            // the link tests as further AND terms.
            string whereOql = string.Join(" AND ", whereStrList.ToArray());

            // Columns are comma-joined here, and FindDetailTable places them after "select
            // distinct".
            return FindDetailTable(string.Join(",", selectFieldArr), whereOql);
        }

        /// <summary>
        /// 查找明细账数据
        /// </summary>
        /// <param name="selectFields"></param>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        private DataTable FindDetailTable(string selectFields, string whereOql)
        {
            // Chain: payment line -> settlement line -> inbound line -> outsourced order trace ->
            // outsourced order line. Inventory comes from the settlement line, not the order line.
            string fromString = @"[ARAP_ReceivePayment_b] [ArapReceivePaymentDetailDTO]
                            left join [ARAP_ReceivePayment] [ArapReceivePayment] on [ArapReceivePayment].id=[ArapReceivePaymentDetailDTO].idArapReceivePaymentDTO
                            left join [MP_ConsignManufactureSettleVoucher_b] [ConsignManufactureSettleVoucherDetailDTO] on [ConsignManufactureSettleVoucherDetailDTO].id=[ArapReceivePaymentDetailDTO].voucherDetailID
                            left join [ST_RDRecord_b] [RDRecordDetailDTO] on [RDRecordDetailDTO].id = [ConsignManufactureSettleVoucherDetailDTO].sourceVoucherDetailId
                            left join [MP_ConsignManufactureOrder_Trace] [Trace] on [Trace].idConsignManufactureOrderDetailDTO=[RDRecordDetailDTO].sourceVoucherDetailId
                            left join [MP_ConsignManufactureOrder_b] [ConsignManufactureOrderDetailDTO] on [ConsignManufactureOrderDetailDTO].id = [Trace].idConsignManufactureOrderDetailDTO
                            left join [AA_Inventory] [Inventory] on [Inventory].id = [ConsignManufactureSettleVoucherDetailDTO].idInventory
                            left join [AA_Unit] [BaseUnit] on [BaseUnit].id=[Inventory].idUnit";
            // Trace can hold several rows per outsourced order line, which would repeat the same
            // payment line. Distinct collapses those repeats.
            string sql = "select distinct " + selectFields + " from " + fromString;
            // When whereOql is empty the link tests are skipped too, so the left joins would also
            // keep unlinked payment lines. With the filters Query builds, this branch is always
            // taken.
            if (whereOql != string.Empty)
            {
                // These not-null tests drop payment lines that do not reach an inbound line
                // through a settlement. That turns the first left joins into required links.
                sql = sql + @" where [ArapReceivePaymentDetailDTO].voucherDetailID is not null
                          and [ConsignManufactureSettleVoucherDetailDTO].sourceVoucherDetailId is not null
                          and [RDRecordDetailDTO].sourceVoucherDetailId is not null
                          and " + whereOql;

            }


            // Runs the finished SQL and returns its rows unchanged.
            DBSession dbsession = DBSessionFactory.getDBSession();
            return dbsession.findDataTable(sql);
        }
    }
}
