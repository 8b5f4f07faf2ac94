/*
 * Builds one SQL statement that totals outsourced-processing figures per item and runs it,
 * returning the totals as a DataTable. An inner UNION ALL gathers detail rows from five sources:
 * processing-order lines, receipt lines of one fixed voucher type, settlement lines, and two kinds
 * of strike-balance rows told apart by business type. Each source row is joined back through
 * MP_ConsignManufactureOrder_Trace to an order line, which supplies the item, unit, free items and
 * the saleOrderDetailId. Each branch fills only its own measure columns and puts zero in the rest,
 * so the outer SUMs add up every source per group. Query joins the SQL text, replaces the brace
 * placeholders with state filters from the GetUnAuditWhereString override and with business-type
 * ids, and only then executes it.
 */
using System;
using System.Collections.Generic;
using Ufida.T.SA.DTO;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 委外采购统计表取数类
    /// </summary>
    public class ConsignInforQuery : AbstractSaleOrderTraceQuery
    {
        #region AbstractSaleOrderTraceQuery members

        /// <summary>
        /// 查询入口
        /// </summary>
        /// <param name="queryParameters">界面参数</param>
        /// <returns>查询结果集</returns>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            //报表取出来的列，之后的累加，列名取出来不能能为空值、NULL，所以需要isnull
            string selectColumns = "InventoryCode," +                                   //货品编码
                                    "InventoryName," +                                  //货品
                                    "InventorySpecification," +                         //规格型号
                                    "UnitName," +                                       //单位
                                    "FreeItem0," +                                      //货品自由项
                                    "FreeItem1," +
                                    "FreeItem2," +
                                    "FreeItem3," +
                                    "FreeItem4," +
                                    "FreeItem5," +
                                    "FreeItem6," +
                                    "FreeItem7," +
                                    "FreeItem8," +
                                    "FreeItem9," +
                                    "InventoryPriuserdefnvc1," +                           //货品自定义项
                                    "InventoryPriuserdefdecm1," +
                                    "InventoryPriuserdefnvc2," +
                                    "InventoryPriuserdefdecm2," +
                                    "InventoryPriuserdefnvc3," +
                                    "InventoryPriuserdefdecm3," +
                                    "InventoryPriuserdefnvc4," +
                                    "InventoryPriuserdefdecm4," +
                                    "InventoryPriuserdefnvc5," +
                                    "InventoryPriuserdefdecm5," +
                                    "sum(ManuQuantity) as ManuQuantity," +              //委外加工数量
                                    "sum(ReceiveQuantity) as ReceiveQuantity," +            //委外入库数量
                                    "sum(ManHour) as ManHour," +                            //工时
                                    "sum(ReceiveAmount) as ReceiveAmount," +                //入库金额
                                    "sum(ManuAmount) as ManuAmount," +                      //加工金额
                                    "sum(SettleAmount) as SettleAmount," +                  //结算金额
                                    "sum(PaymentAmount) as PaymentAmount," +                //付款金额
                                    "sum(ARAPStrikeBalanceAmount) as ARAPStrikeBalanceAmount";  //冲销金额
            // The inner query is text, not parameters: the result of GetSaleOrderInWhereString is
            // spliced in raw. In the first branch it follows "where " directly, so it must be a
            // complete predicate on its own. In the other branches it is joined with " and ".
            // Every {….VoucherState} placeholder sits right after a predicate with no connector,
            // which is why the override below must return either nothing or text starting with "
            // and ". The text ends with ") as A", so the whole union becomes a derived table for
            // the outer select.
            string sql = @"
         (
            --委外加工单
            select  
                    ConsignManufactureOrderDetailDTO.id as ID,                                 --加上明细ID，防止Union时，具有相同数据的行被合并
                    Inventory.Code as InventoryCode,                                           --货品编码
                    Inventory.Name as InventoryName,                                           --货品
                    Inventory.Specification as InventorySpecification,                         --规格型号
                    BaseUnit.Name as UnitName,                                                 --单位
                    ConsignManufactureOrderDetailDTO.freeItem0 as FreeItem0,
                    ConsignManufactureOrderDetailDTO.freeItem1 as FreeItem1,
                    ConsignManufactureOrderDetailDTO.freeItem2 as FreeItem2,
                    ConsignManufactureOrderDetailDTO.freeItem3 as FreeItem3,
                    ConsignManufactureOrderDetailDTO.freeItem4 as FreeItem4,
                    ConsignManufactureOrderDetailDTO.freeItem5 as FreeItem5,
                    ConsignManufactureOrderDetailDTO.freeItem6 as FreeItem6,
                    ConsignManufactureOrderDetailDTO.freeItem7 as FreeItem7,
                    ConsignManufactureOrderDetailDTO.freeItem8 as FreeItem8,
                    ConsignManufactureOrderDetailDTO.freeItem9 as FreeItem9,
                    Inventory.priuserdefnvc1 as InventoryPriuserdefnvc1,
                    Inventory.priuserdefdecm1 as InventoryPriuserdefdecm1,
                    Inventory.priuserdefnvc2 as InventoryPriuserdefnvc2,
                    Inventory.priuserdefdecm2 as InventoryPriuserdefdecm2,               
                    Inventory.priuserdefnvc3 as InventoryPriuserdefnvc3,
                    Inventory.priuserdefdecm3 as InventoryPriuserdefdecm3,           
                    Inventory.priuserdefnvc4 as InventoryPriuserdefnvc4,
                    Inventory.priuserdefdecm4 as InventoryPriuserdefdecm4,             
                    Inventory.priuserdefnvc5 as InventoryPriuserdefnvc5,
                    Inventory.priuserdefdecm5 as InventoryPriuserdefdecm5,
                    isnull(ConsignManufactureOrderDetailDTO.BaseQuantity,0) as ManuQuantity,   --委外加工数量
		            0 as ReceiveQuantity,                                                      --委外入库数量
		            0 as ManHour,                                                              --工时
		            0 as ReceiveAmount,                                                        --入库金额
		            0 as ManuAmount,                                                           --加工金额
		            0 as SettleAmount,                                                         --结算金额
		            0 as PaymentAmount,                                                        --付款金额
                    0 as ARAPStrikeBalanceAmount,                                              --冲销金额
                    [Trace].SourceVoucherDetailId as saleOrderDetailId

            from [MP_ConsignManufactureOrder_Trace] [Trace] 
            left join [MP_ConsignManufactureOrder_b] [ConsignManufactureOrderDetailDTO] on [ConsignManufactureOrderDetailDTO].id = [Trace].idConsignManufactureOrderDetailDTO
            left join [MP_ConsignManufactureOrder] [ConsignManufactureOrder] on [ConsignManufactureOrder].id=[ConsignManufactureOrderDetailDTO].idConsignManufactureOrderDTO
            left join [AA_Inventory] [Inventory] on Inventory.id = [ConsignManufactureOrderDetailDTO].idInventory
            left join [AA_Unit] [BaseUnit] on [BaseUnit].id=[Inventory].idUnit
            where " + GetSaleOrderInWhereString(queryParameters) + @" {ConsignManufactureOrder.VoucherState}

            union all

            --委外入库单
            select  
                    RDRecordDetailDTO.id as ID,                                         --加上明细ID，防止Union时，具有相同数据的行被合并
                    Inventory.Code as InventoryCode,                                    --货品编码
                    Inventory.Name as InventoryName,                                    --货品
                    Inventory.Specification as InventorySpecification,                  --规格型号
                    BaseUnit.Name as UnitName,                                          --单位
                    ConsignManufactureOrderDetailDTO.freeItem0 as FreeItem0,
                    ConsignManufactureOrderDetailDTO.freeItem1 as FreeItem1,
                    ConsignManufactureOrderDetailDTO.freeItem2 as FreeItem2,
                    ConsignManufactureOrderDetailDTO.freeItem3 as FreeItem3,
                    ConsignManufactureOrderDetailDTO.freeItem4 as FreeItem4,
                    ConsignManufactureOrderDetailDTO.freeItem5 as FreeItem5,
                    ConsignManufactureOrderDetailDTO.freeItem6 as FreeItem6,
                    ConsignManufactureOrderDetailDTO.freeItem7 as FreeItem7,
                    ConsignManufactureOrderDetailDTO.freeItem8 as FreeItem8,
                    ConsignManufactureOrderDetailDTO.freeItem9 as FreeItem9,
                    Inventory.priuserdefnvc1 as InventoryPriuserdefnvc1,
                    Inventory.priuserdefdecm1 as InventoryPriuserdefdecm1,
                    Inventory.priuserdefnvc2 as InventoryPriuserdefnvc2,
                    Inventory.priuserdefdecm2 as InventoryPriuserdefdecm2,               
                    Inventory.priuserdefnvc3 as InventoryPriuserdefnvc3,
                    Inventory.priuserdefdecm3 as InventoryPriuserdefdecm3,           
                    Inventory.priuserdefnvc4 as InventoryPriuserdefnvc4,
                    Inventory.priuserdefdecm4 as InventoryPriuserdefdecm4,             
                    Inventory.priuserdefnvc5 as InventoryPriuserdefnvc5,
                    Inventory.priuserdefdecm5 as InventoryPriuserdefdecm5,
                    0 as ManuQuantity,                                                 --委外加工数量
		            isnull(RDRecordDetailDTO.BaseQuantity,0) as ReceiveQuantity,       --委外入库数量
		            RDRecordDetailDTO.manHour as ManHour,                              --工时
		            isnull(RDRecordDetailDTO.Amount,0) as ReceiveAmount,               --入库金额
		            isnull(RDRecordDetailDTO.ManuAmount,0) as ManuAmount,              --加工金额
		            0 as SettleAmount,                                                 --结算金额
		            0 as PaymentAmount,                                                --付款金额
                    0 as ARAPStrikeBalanceAmount,                                      --冲销金额
                    [Trace].SourceVoucherDetailId as saleOrderDetailId
 
            from [ST_RDRecord_b] [RDRecordDetailDTO]
            left join [ST_RDRecord] [RDRecord] on [RDRecord].id = [RDRecordDetailDTO].idRDRecordDTO
            left join [MP_ConsignManufactureOrder_Trace] [Trace] on [Trace].idConsignManufactureOrderDetailDTO=[RDRecordDetailDTO].sourceVoucherDetailId
            left join [MP_ConsignManufactureOrder_b] [ConsignManufactureOrderDetailDTO] on [ConsignManufactureOrderDetailDTO].id = [Trace].idConsignManufactureOrderDetailDTO
            left join [AA_Inventory] Inventory on Inventory.id = [ConsignManufactureOrderDetailDTO].idInventory
            left join [AA_Unit] BaseUnit on BaseUnit.id=[Inventory].idUnit
            where [RDRecord].idVoucherType='D4BCB761-85B3-4F2B-9F8A-1B2A28C78AC6' 
            and [RDRecordDetailDTO].sourceVoucherDetailId is not null" +
            " and " + GetSaleOrderInWhereString(queryParameters) + @" {RDRecord.VoucherState}

            union all

            --委外结算单
            select  
                    ConsignManufactureSettleVoucherDetailDTO.id as ID,                              --加上明细ID，防止Union时，具有相同数据的行被合并
                    Inventory.Code as InventoryCode,                                                --货品编码
                    Inventory.Name as InventoryName,                                                --货品
                    Inventory.Specification as InventorySpecification,                              --规格型号
                    BaseUnit.Name as UnitName,                                                      --单位
                    ConsignManufactureOrderDetailDTO.freeItem0 as FreeItem0,
                    ConsignManufactureOrderDetailDTO.freeItem1 as FreeItem1,
                    ConsignManufactureOrderDetailDTO.freeItem2 as FreeItem2,
                    ConsignManufactureOrderDetailDTO.freeItem3 as FreeItem3,
                    ConsignManufactureOrderDetailDTO.freeItem4 as FreeItem4,
                    ConsignManufactureOrderDetailDTO.freeItem5 as FreeItem5,
                    ConsignManufactureOrderDetailDTO.freeItem6 as FreeItem6,
                    ConsignManufactureOrderDetailDTO.freeItem7 as FreeItem7,
                    ConsignManufactureOrderDetailDTO.freeItem8 as FreeItem8,
                    ConsignManufactureOrderDetailDTO.freeItem9 as FreeItem9,
                    Inventory.priuserdefnvc1 as InventoryPriuserdefnvc1,
                    Inventory.priuserdefdecm1 as InventoryPriuserdefdecm1,
                    Inventory.priuserdefnvc2 as InventoryPriuserdefnvc2,
                    Inventory.priuserdefdecm2 as InventoryPriuserdefdecm2,               
                    Inventory.priuserdefnvc3 as InventoryPriuserdefnvc3,
                    Inventory.priuserdefdecm3 as InventoryPriuserdefdecm3,           
                    Inventory.priuserdefnvc4 as InventoryPriuserdefnvc4,
                    Inventory.priuserdefdecm4 as InventoryPriuserdefdecm4,             
                    Inventory.priuserdefnvc5 as InventoryPriuserdefnvc5,
                    Inventory.priuserdefdecm5 as InventoryPriuserdefdecm5,
                    0 as ManuQuantity,                                                              --委外加工数量
		            0 as ReceiveQuantity,                                                           --委外入库数量
		            0 as ManHour,                                                                   --工时
		            0 as ReceiveAmount,                                                             --入库金额
		            0 as ManuAmount,                                                                --加工金额
		            isnull(ConsignManufactureSettleVoucherDetailDTO.OrigTaxAmount,0) as SettleAmount,      --结算金额
		            isnull(ConsignManufactureSettleVoucherDetailDTO.OrigSettleAmount,0) as PaymentAmount,  --付款金额
                    0 as ARAPStrikeBalanceAmount,                                                   --冲销金额
                    [Trace].SourceVoucherDetailId as saleOrderDetailId
 
            from [MP_ConsignManufactureSettleVoucher_b] [ConsignManufactureSettleVoucherDetailDTO]
            left join [ST_RDRecord_b] [RDRecordDetailDTO] on [RDRecordDetailDTO].id = [ConsignManufactureSettleVoucherDetailDTO].sourceVoucherDetailId
            left join [ST_RDRecord] [RDRecord] on [RDRecord].id = [RDRecordDetailDTO].idRDRecordDTO
            left join [MP_ConsignManufactureOrder_Trace] [Trace] on [Trace].idConsignManufactureOrderDetailDTO=[RDRecordDetailDTO].sourceVoucherDetailId
            left join [MP_ConsignManufactureOrder_b] [ConsignManufactureOrderDetailDTO] on [ConsignManufactureOrderDetailDTO].id = [Trace].idConsignManufactureOrderDetailDTO
            left join [AA_Inventory] Inventory on Inventory.id = [ConsignManufactureOrderDetailDTO].idInventory
            left join [AA_Unit] BaseUnit on BaseUnit.id=[Inventory].idUnit
            where [ConsignManufactureSettleVoucherDetailDTO].sourceVoucherDetailId is not null
            and [RDRecordDetailDTO].sourceVoucherDetailId is not null" +
            " and " + GetSaleOrderInWhereString(queryParameters) + @" {ConsignManufactureSettleVoucher.VoucherState}


            union all

            --预付冲应付
            select 
                    ArapStrikeBalanceSecondDetailDTO.id as ID,                                      --加上明细ID，防止Union时，具有相同数据的行被合并
                    Inventory.Code as InventoryCode,                                                --货品编码
                    Inventory.Name as InventoryName,                                                --货品
                    Inventory.Specification as InventorySpecification,                              --规格型号
                    BaseUnit.Name as UnitName,                                                      --单位
                    ConsignManufactureOrderDetailDTO.freeItem0 as FreeItem0,
                    ConsignManufactureOrderDetailDTO.freeItem1 as FreeItem1,
                    ConsignManufactureOrderDetailDTO.freeItem2 as FreeItem2,
                    ConsignManufactureOrderDetailDTO.freeItem3 as FreeItem3,
                    ConsignManufactureOrderDetailDTO.freeItem4 as FreeItem4,
                    ConsignManufactureOrderDetailDTO.freeItem5 as FreeItem5,
                    ConsignManufactureOrderDetailDTO.freeItem6 as FreeItem6,
                    ConsignManufactureOrderDetailDTO.freeItem7 as FreeItem7,
                    ConsignManufactureOrderDetailDTO.freeItem8 as FreeItem8,
                    ConsignManufactureOrderDetailDTO.freeItem9 as FreeItem9,
                    Inventory.priuserdefnvc1 as InventoryPriuserdefnvc1,
                    Inventory.priuserdefdecm1 as InventoryPriuserdefdecm1,
                    Inventory.priuserdefnvc2 as InventoryPriuserdefnvc2,
                    Inventory.priuserdefdecm2 as InventoryPriuserdefdecm2,               
                    Inventory.priuserdefnvc3 as InventoryPriuserdefnvc3,
                    Inventory.priuserdefdecm3 as InventoryPriuserdefdecm3,           
                    Inventory.priuserdefnvc4 as InventoryPriuserdefnvc4,
                    Inventory.priuserdefdecm4 as InventoryPriuserdefdecm4,             
                    Inventory.priuserdefnvc5 as InventoryPriuserdefnvc5,
                    Inventory.priuserdefdecm5 as InventoryPriuserdefdecm5,
                    0 as ManuQuantity,                                                              --委外加工数量
		            0 as ReceiveQuantity,                                                           --委外入库数量
		            0 as ManHour,                                                                   --工时
		            0 as ReceiveAmount,                                                             --入库金额
		            0 as ManuAmount,                                                                --加工金额
		            0 as SettleAmount,                                                              --结算金额
		            0 as PaymentAmount,                                                             --付款金额
                    isnull(OrigCurrentAmount,0) as ARAPStrikeBalanceAmount,                         --冲销金额
                    [Trace].SourceVoucherDetailId as saleOrderDetailId

            from [ARAP_StrikeBalance_SecondDetail] [ArapStrikeBalanceSecondDetailDTO]
            left join [ARAP_StrikeBalance] [ArapStrikeBalance] on [ArapStrikeBalance].id=ArapStrikeBalanceSecondDetailDTO.idArapStrikeBalanceDTO
            left join [MP_ConsignManufactureSettleVoucher_b] [ConsignManufactureSettleVoucherDetailDTO] on [ConsignManufactureSettleVoucherDetailDTO].id=[ArapStrikeBalanceSecondDetailDTO].voucherDetailID
            left join [ST_RDRecord_b] [RDRecordDetailDTO] on [RDRecordDetailDTO].id = [ConsignManufactureSettleVoucherDetailDTO].sourceVoucherDetailId
            left join [MP_ConsignManufactureOrder_Trace] [Trace] on [Trace].idConsignManufactureOrderDetailDTO=[RDRecordDetailDTO].sourceVoucherDetailId
            left join [MP_ConsignManufactureOrder_b] [ConsignManufactureOrderDetailDTO] on [ConsignManufactureOrderDetailDTO].id = [Trace].idConsignManufactureOrderDetailDTO
            left join [AA_Inventory] Inventory on Inventory.id = [ConsignManufactureOrderDetailDTO].idInventory
            left join [AA_Unit] [BaseUnit] on [BaseUnit].id=[Inventory].idUnit
            where [ArapStrikeBalanceSecondDetailDTO].voucherDetailID is not null 
            and [ConsignManufactureSettleVoucherDetailDTO].sourceVoucherDetailId is not null
            and [RDRecordDetailDTO].sourceVoucherDetailId is not null 
            and [ArapStrikeBalance].idBusiType='{ArapPrePaymentToPayment.idbusitype}' and " + GetSaleOrderInWhereString(queryParameters) + @" {ArapPrePaymentToPayment.VoucherState}


            union all


            --应收冲应付
            select  
                    ArapStrikeBalanceSecondDetailDTO.id as ID,                                      --加上明细ID，防止Union时，具有相同数据的行被合并
                    Inventory.Code as InventoryCode,                                                --货品编码
                    Inventory.Name as InventoryName,                                                --货品
                    Inventory.Specification as InventorySpecification,                              --规格型号
                    BaseUnit.Name as UnitName,                                                      --单位
                    ConsignManufactureOrderDetailDTO.freeItem0 as FreeItem0,
                    ConsignManufactureOrderDetailDTO.freeItem1 as FreeItem1,
                    ConsignManufactureOrderDetailDTO.freeItem2 as FreeItem2,
                    ConsignManufactureOrderDetailDTO.freeItem3 as FreeItem3,
                    ConsignManufactureOrderDetailDTO.freeItem4 as FreeItem4,
                    ConsignManufactureOrderDetailDTO.freeItem5 as FreeItem5,
                    ConsignManufactureOrderDetailDTO.freeItem6 as FreeItem6,
                    ConsignManufactureOrderDetailDTO.freeItem7 as FreeItem7,
                    ConsignManufactureOrderDetailDTO.freeItem8 as FreeItem8,
                    ConsignManufactureOrderDetailDTO.freeItem9 as FreeItem9,
                    Inventory.priuserdefnvc1 as InventoryPriuserdefnvc1,
                    Inventory.priuserdefdecm1 as InventoryPriuserdefdecm1,
                    Inventory.priuserdefnvc2 as InventoryPriuserdefnvc2,
                    Inventory.priuserdefdecm2 as InventoryPriuserdefdecm2,               
                    Inventory.priuserdefnvc3 as InventoryPriuserdefnvc3,
                    Inventory.priuserdefdecm3 as InventoryPriuserdefdecm3,           
                    Inventory.priuserdefnvc4 as InventoryPriuserdefnvc4,
                    Inventory.priuserdefdecm4 as InventoryPriuserdefdecm4,             
                    Inventory.priuserdefnvc5 as InventoryPriuserdefnvc5,
                    Inventory.priuserdefdecm5 as InventoryPriuserdefdecm5,
                    0 as ManuQuantity,                                                              --委外加工数量
		            0 as ReceiveQuantity,                                                           --委外入库数量
		            0 as ManHour,                                                                   --工时
		            0 as ReceiveAmount,                                                             --入库金额
		            0 as ManuAmount,                                                                --加工金额
		            0 as SettleAmount,                                                              --结算金额
		            0 as PaymentAmount,                                                             --付款金额
                    isnull(OrigCurrentAmount,0) as ARAPStrikeBalanceAmount,                         --冲销金额
                    [Trace].SourceVoucherDetailId as saleOrderDetailId

            from [ARAP_StrikeBalance_SecondDetail] ArapStrikeBalanceSecondDetailDTO
            left join [ARAP_StrikeBalance] [ArapStrikeBalance] on [ArapStrikeBalance].id=[ArapStrikeBalanceSecondDetailDTO].idArapStrikeBalanceDTO
            left join [MP_ConsignManufactureSettleVoucher_b] [ConsignManufactureSettleVoucherDetailDTO] on [ConsignManufactureSettleVoucherDetailDTO].id=[ArapStrikeBalanceSecondDetailDTO].voucherDetailID
            left join [ST_RDRecord_b] [RDRecordDetailDTO] on [RDRecordDetailDTO].id = [ConsignManufactureSettleVoucherDetailDTO].sourceVoucherDetailId
            left join [MP_ConsignManufactureOrder_Trace] [Trace] on [Trace].idConsignManufactureOrderDetailDTO=[RDRecordDetailDTO].sourceVoucherDetailId
            left join [MP_ConsignManufactureOrder_b] [ConsignManufactureOrderDetailDTO] on [ConsignManufactureOrderDetailDTO].id = [Trace].idConsignManufactureOrderDetailDTO
            left join [AA_Inventory] Inventory on Inventory.id = [ConsignManufactureOrderDetailDTO].idInventory
            left join [AA_Unit] [BaseUnit] on [BaseUnit].id=[Inventory].idUnit
            where [ArapStrikeBalanceSecondDetailDTO].voucherDetailID is not null 
            and [ConsignManufactureSettleVoucherDetailDTO].sourceVoucherDetailId is not null
            and [RDRecordDetailDTO].sourceVoucherDetailId is not null
            and [ArapStrikeBalance].idBusiType='{ArapReciveToPayment.idbusitype}' and " + GetSaleOrderInWhereString(queryParameters) + @" {ArapReciveToPayment.VoucherState}
         ) as A";
            // Despite its name, whereColumns holds the GROUP BY clause. It lists all 24
            // non-aggregated columns from selectColumns, since SQL Server rejects a select column
            // that is neither grouped nor aggregated. Any new plain column added to selectColumns
            // must also be added here. SaleOrderDetailId is grouped but not selected. As a result,
            // rows for the same item and free items that trace to different sale-order lines stay
            // in separate output rows with identical visible columns.
            string whereColumns = "GROUP BY InventoryCode,InventoryName,InventorySpecification,UnitName,FreeItem0,FreeItem1,FreeItem2,FreeItem3,FreeItem4,FreeItem5,FreeItem6,FreeItem7,FreeItem8,FreeItem9,\r\n           InventoryPriuserdefnvc1,InventoryPriuserdefdecm1,InventoryPriuserdefnvc2,InventoryPriuserdefdecm2,InventoryPriuserdefnvc3,InventoryPriuserdefdecm3,InventoryPriuserdefnvc4,InventoryPriuserdefdecm4,InventoryPriuserdefnvc5,InventoryPriuserdefdecm5\r\n           ,SaleOrderDetailId";

            // The result has the form "select <24 columns + 8 sums> from (<union>) as A GROUP BY
            // …". The order matters: the placeholders live inside sql, so they can only be
            // replaced once this full string exists.
            string selectSql = "select " + selectColumns + " from " + sql + " " + whereColumns;

            // Each Replace swaps every occurrence of its placeholder. A placeholder left
            // unreplaced would stay in the SQL as literal brace text. The second argument is the
            // header table alias that the state filter is written against. Here it is the order
            // header joined as ConsignManufactureOrder in the first branch.
            selectSql = selectSql.Replace("{ConsignManufactureOrder.VoucherState}", GetUnAuditWhereString(VoucherType.ConsignManufactureOrder, "ConsignManufactureOrder", queryParameters));
            // The receipt branch's filter uses the DelegateReceiveVoucher type against the
            // RDRecord alias. That alias is the same receipt header whose idVoucherType the branch
            // already restricts.
            selectSql = selectSql.Replace("{RDRecord.VoucherState}", GetUnAuditWhereString(VoucherType.DelegateReceiveVoucher, "RDRecord", queryParameters));
            // The settlement branch's state filter is built for the
            // ConsignManufactureSettleVoucher type with "ConsignManufactureSettleVoucher" as the
            // header name passed to GetUnAuditWhereString.
            selectSql = selectSql.Replace("{ConsignManufactureSettleVoucher.VoucherState}", GetUnAuditWhereString(VoucherType.ConsignManufactureSettleVoucher, "ConsignManufactureSettleVoucher", queryParameters));
            // Both strike-balance branches alias their header as ArapStrikeBalance, so they pass
            // the same alias. Only the voucher type passed differs between this line and the next.
            selectSql = selectSql.Replace("{ArapPrePaymentToPayment.VoucherState}", GetUnAuditWhereString(VoucherType.ArapPrePaymentToPayment, "ArapStrikeBalance", queryParameters));
            selectSql = selectSql.Replace("{ArapReciveToPayment.VoucherState}", GetUnAuditWhereString(VoucherType.ArapReciveToPayment, "ArapStrikeBalance", queryParameters));
            // Each business-type id is inserted between single quotes that are already in the SQL,
            // comparing it as text to ArapStrikeBalance.idBusiType. Appending "" turns the ID into
            // its string form. These two ids are the only thing that keeps the two strike-balance
            // branches from returning the same rows.
            selectSql = selectSql.Replace("{ArapPrePaymentToPayment.idbusitype}", BusinessType.ArapPrePaymentToPayment.ID + "");
            selectSql = selectSql.Replace("{ArapReciveToPayment.idbusitype}", BusinessType.ArapReciveToPayment.ID + "");
            // The statement runs only after every placeholder is filled. The returned table has
            // one row per group with 32 columns: the 24 grouped display columns followed by the 8
            // sums.
            DBSession dbsession = DBSessionFactory.getDBSession();
            return dbsession.findDataTable(selectSql);
        }

        /// <summary>
        /// Adapts the inherited state filter to how the placeholders are placed in the SQL above.
        /// Each placeholder directly follows an existing predicate, so the inherited text needs a
        /// leading " and ".
        /// </summary>
        protected override string GetUnAuditWhereString(VoucherTypeDTO voucherType, string voucherHeader, Dictionary<string, object> queryParameters)
        {
            // The inherited result is taken as a bare predicate with no leading connector, or as
            // an empty string when no state filter applies.
            string whereString = base.GetUnAuditWhereString(voucherType, voucherHeader, queryParameters);
            // Only non-empty text gets a connector. Putting " and " before an empty string would
            // leave a dangling AND in front of the next "union all" or ") as A".
            if (whereString != string.Empty)
            {
                // For a base predicate P the placeholder becomes " and P". For example, "where
                // <sale-order filter> {RDRecord.VoucherState}" becomes "where <sale-order filter>
                // and P".
                return " and " + whereString;
            }
            // An empty result passes through unchanged, so the placeholder disappears and the
            // branch is filtered only by its sale-order and fixed conditions.
            return whereString;
        }
        #endregion
    }
}
