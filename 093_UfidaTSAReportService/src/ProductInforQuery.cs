/*
 * Builds and runs one grouped SQL statement that totals, per item, free-item values and custom
 * fields, the quantity, man hours and amount from receipt-record lines (ST_RDRecord_b) of one
 * voucher type, together with the quantity from manufacture order lines (MP_ManufactureOrder_b). A
 * derived table stacks the two kinds of line with union all, each half zero-filling the measures
 * that belong to the other, and the outer query sums them over the shared descriptive columns. Two
 * placeholders inside the derived table are then replaced, in a fixed order, with voucher-state
 * filters chosen by which keys queryParameters holds. The finished text is run through a DBSession
 * from DBSessionFactory and its DataTable is returned as is. The GetUnAuditWhereString override
 * puts " and " before a non-empty inherited condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Dal;
using System.Data;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 生产入库单查询
    /// </summary>
    public class ProductInforQuery : AbstractSaleOrderTraceQuery
    {

        /// <summary>
        /// 生产入库和生产加工报表
        /// </summary>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            #region 查询数据
            // The first 25 entries are the plain columns and must match groupByString one for one,
            // because SQL Server rejects a selected column that is neither grouped nor aggregated.
            // The last four sum the measures that the derived table produces under these same
            // alias names.
            string[] fields ={
                                 "IdInventory",
                                 "InventoryCode", 
                                 "InventoryName",
                                 "InventorySpecification",
                                 "UnitName",
                                 "FreeItem0",
                                 "FreeItem1",
                                 "FreeItem2",
                                 "FreeItem3",
                                 "FreeItem4",
                                 "FreeItem5",
                                 "FreeItem6",
                                 "FreeItem7",
                                 "FreeItem8",
                                 "FreeItem9",
                                 "InventoryPriuserdefnvc1",
                                 "InventoryPriuserdefdecm1",
                                 "InventoryPriuserdefnvc2",
                                 "InventoryPriuserdefdecm2",
                                 "InventoryPriuserdefnvc3",
                                 "InventoryPriuserdefdecm3",
                                 "InventoryPriuserdefnvc4",
                                 "InventoryPriuserdefdecm4",
                                 "InventoryPriuserdefnvc5",
                                 "InventoryPriuserdefdecm5",
                                 "sum(ProductReceiveQuantity) as ProductReceiveQuantity",
                                 "sum(ManufactureOrderQuantity) as ManufactureOrderQuantity",
                                 "sum(ManHour) as ManHour",
                                 "sum(SaleOutAmount) as SaleOutAmount"
                    };
            // Joining with commas turns the array into the select list.
            string selectString = string.Join(",", fields);
            // Despite its name, this string is the FROM source: a parenthesised derived table
            // aliased A. Union all matches columns by position, so both halves must return the
            // same 29 columns in the same order. Each half puts 0 in the other half's measures.
            // For example, an item with a receipt line of 10 and an order line of 12 sums to one
            // row with ProductReceiveQuantity 10 and ManufactureOrderQuantity 12. The helper
            // output is spliced straight after "and" or "where", so it must be a complete
            // condition. Each half ends with its own placeholder for the state filters added
            // below.
            String whereString = @"(
                                   --产成品入库单
                                   select
                                        Inventory.id as IdInventory,
                                        Inventory.Code as InventoryCode,			--存货编码
                                        Inventory.Name as InventoryName,			--存货
                                        Inventory.Specification as InventorySpecification,		
                                        --计量单位:根据存货编码带入存货档案计量单位，如果多计量带入主计量  取主计量
                                        (SELECT name FROM AA_Unit WHERE id=[Trace].idBaseUnit) as UnitName,
                                        --存货自由项
                                        Trace.freeItem0 as FreeItem0,
                                        Trace.freeItem1 as FreeItem1,
                                        Trace.freeItem2 as FreeItem2,
                                        Trace.freeItem3 as FreeItem3,
                                        Trace.freeItem4 as FreeItem4,
                                        Trace.freeItem5 as FreeItem5,
                                        Trace.freeItem6 as FreeItem6,
                                        Trace.freeItem7 as FreeItem7,
                                        Trace.freeItem8 as FreeItem8,
                                        Trace.freeItem9 as FreeItem9,
                                        --存货自定义项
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
                                        --生产入库数量
                                        Trace.baseQuantity as ProductReceiveQuantity, 
                                        --生产加工数量
                                        0 as ManufactureOrderQuantity,
                                        --工时
                                      manHour as ManHour,
                                        --入库金额
                                      Trace.Amount as SaleOutAmount

                                    from 
                                    [ST_RDRecord_b] [Trace] 
                                    LEFT OUTER JOIN [ST_RDRecord] [RDRecord] on RDRecord.id = Trace.idRDRecordDTO  
                                    left outer join SA_SaleOrder_b SaleOrder_b on SaleOrder_b.id=[Trace].saleOrderDetailId
                                    LEFT OUTER JOIN [AA_Inventory] [Inventory] on Inventory.id = [Trace].idinventory 
                                    LEFT OUTER JOIN [AA_Unit] [Unit] on [Trace].idUnit = Unit.id  where RDRecord.idvouchertype='5BC94E04-28DF-4B00-B809-198E3943BE16' and " + GetSaleOrderInWhereStringForRD(queryParameters) + @" {CommonVoucherWhere} 

                                    union all
                                    --生产加工单
                                   select
                                        Inventory.id as IdInventory,
                                        Inventory.Code as InventoryCode,			--存货编码
                                        Inventory.Name as InventoryName,			--存货
                                        Inventory.Specification as InventorySpecification,		
                                        --计量单位:根据存货编码带入存货档案计量单位，如果多计量带入主计量  取主计量
                                        (SELECT name FROM AA_Unit WHERE id=manufactureorderdetaildto.idBaseUnit) as UnitName,
                                        --存货自由项
                                        manufactureorderdetaildto.freeItem0 as FreeItem0,
                                        manufactureorderdetaildto.freeItem1 as FreeItem1,
                                        manufactureorderdetaildto.freeItem2 as FreeItem2,
                                        manufactureorderdetaildto.freeItem3 as FreeItem3,
                                        manufactureorderdetaildto.freeItem4 as FreeItem4,
                                        manufactureorderdetaildto.freeItem5 as FreeItem5,
                                        manufactureorderdetaildto.freeItem6 as FreeItem6,
                                        manufactureorderdetaildto.freeItem7 as FreeItem7,
                                        manufactureorderdetaildto.freeItem8 as FreeItem8,
                                        manufactureorderdetaildto.freeItem9 as FreeItem9,
                                        --存货自定义项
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
                                        --生产入库数量
                                        0 as ProductReceiveQuantity, 
                                        --生产加工数量
                                        ManufactureOrderDetailDTO.BaseQuantity as ManufactureOrderQuantity,
                                        --工时
                                        0 as ManHour,
                                        --入库金额
                                        0 as SaleOutAmount

                                    from MP_ManufactureOrder_b ManufactureOrderDetailDTO
                                    left join MP_ManufactureOrder ManufactureOrder on ManufactureOrder.id=ManufactureOrderDetailDTO.idManufactureOrderDTO
                                    left join SA_SaleOrder_b SaleOrder_b on SaleOrder_b.id=ManufactureOrderDetailDTO.saleOrderDetailId
                                    LEFT OUTER JOIN [AA_Inventory] [Inventory] on Inventory.id = ManufactureOrderDetailDTO.idinventory 
                                    LEFT OUTER JOIN [AA_Unit] [Unit] on manufactureorderdetaildto.idUnit = Unit.id  where " + GetSaleOrderInWhereStringForMP(queryParameters) + @" {CommonVoucherWhereForMp} 
                    ) A";
            #endregion

            #region 分组
            // The unit is grouped by name, taken from the base-unit subquery. Lines of one item
            // with the same free items and custom fields but base units of different names
            // therefore stay on separate rows.
            string groupByString = @" group by 
                            IdInventory,InventoryCode,InventoryName,InventorySpecification,UnitName,FreeItem0,FreeItem1,FreeItem2,FreeItem3,FreeItem4,FreeItem5,FreeItem6,FreeItem7,FreeItem8,FreeItem9,
                            InventoryPriuserdefnvc1,InventoryPriuserdefdecm1,InventoryPriuserdefnvc2,InventoryPriuserdefdecm2,InventoryPriuserdefnvc3,InventoryPriuserdefdecm3,InventoryPriuserdefnvc4,InventoryPriuserdefdecm4,InventoryPriuserdefnvc5,InventoryPriuserdefdecm5";
            // At this point the text still holds both placeholders. They must all be replaced
            // before the query is sent.
            string oql = "select " + selectString + " from " + whereString + groupByString;
            #endregion

            #region 是否包含未审核或已关闭

            // Only the presence of the key counts, since its value is never read. A
            // ContainsUnAudit entry set to false still skips this filter.
            if (!queryParameters.ContainsKey("ContainsUnAudit"))
            {
                // Replace changes every copy of the placeholder. The placeholder is written back
                // after the unaudited filter so the closed filter below can still be applied.
                oql = oql.Replace("{CommonVoucherWhere}", " and ( RDRecord.VoucherState <> 'D6C5E975-900D-40D3-AEF0-5D189D230FB1'  ) {CommonVoucherWhere} ");
                // The manufacture order half gets the same exclusion on its own header alias. Its
                // placeholder is re-emitted in the same way.
                oql = oql.Replace("{CommonVoucherWhereForMp}", " and ManufactureOrder.VoucherState <> 'D6C5E975-900D-40D3-AEF0-5D189D230FB1' {CommonVoucherWhereForMp} ");
            }

            // This takes effect whenever ContainsClose is absent.
            if (!queryParameters.ContainsKey("ContainsClose"))
            {
                // This replacement does not write the placeholder back, which ends the chain. With
                // neither key present, the receipt half ends in " and ( RDRecord.VoucherState <> …
                // ) and RDRecord.VoucherState <> … ".
                oql = oql.Replace("{CommonVoucherWhere}", " and RDRecord.VoucherState <>'fddc74ed-4027-4575-9cbb-7bf27965ee9b' ");
                oql = oql.Replace("{CommonVoucherWhereForMp}", " and ManufactureOrder.VoucherState <>'fddc74ed-4027-4575-9cbb-7bf27965ee9b' ");
            }

            // When ContainsClose is present, the placeholders are still in the text. They are
            // filled with a no-op so the "and" before them stays valid.
            if (queryParameters.ContainsKey("ContainsClose"))
            {
                // Exactly one of this branch and the previous one runs, so no braces are left in
                // the text afterwards. With both keys present, each half ends in just " and 1 = 1
                // ".
                oql = oql.Replace("{CommonVoucherWhere}", " and 1 = 1  ");
                oql = oql.Replace("{CommonVoucherWhereForMp}", " and 1 = 1  ");
            }

            #endregion

            // The assembled text is sent unchanged. No parameters are bound, so every value has to
            // be in the string already.
            DBSession dbSession = DBSessionFactory.getDBSession();
            return dbSession.findDataTable(oql);
        }

        /// <summary>
        /// 获取未审核时候查询出对应的sql
        /// </summary>
        protected override string GetUnAuditWhereString(VoucherTypeDTO voucherType, string voucherHeader, Dictionary<string, object> queryParameters)
        {
            // The inherited method builds the condition for the given voucher type and header
            // alias.
            string condition = base.GetUnAuditWhereString(voucherType, voucherHeader, queryParameters);
            // A non-empty result gets a leading " and " so it can be appended directly after an
            // existing condition. For example, "X" becomes " and X". An empty string is passed
            // through, so appending it adds nothing.
            if (condition != string.Empty)
            {
                return " and " + condition;
            }
            else
            {
                return condition;
            }
        }
    }
}
