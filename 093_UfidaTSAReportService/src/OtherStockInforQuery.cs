/*
 * Builds and runs one SQL statement listing each inventory item, base unit and free-item
 * combination found on stock record lines tied to the selected sale orders, with correlated
 * subquery totals of quantity and amount for two voucher types. Query assembles the columns, joins
 * and filters as text, then fills placeholders by string replacement. {CommonCondition} comes from
 * GetCommonConditionString, the two voucher-state placeholders from the GetUnAuditWhereString
 * override, and {CommonVoucherWhere} from the ContainsUnAudit and ContainsClose keys. The
 * isSaleOrderRoot field carries state from Query into GetCommonConditionString, so it has to be
 * set before the condition string is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.SM.Interface;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售订单追踪报表_库存销售情况表BRO
    /// </summary>
    public class OtherStockInforQuery : AbstractSaleOrderTraceQuery
    {
        //条件过滤语句
        public string isSaleOrderRoot = "";
        /// <summary>
        /// 报表的查询方法
        /// </summary>
        /// <param name="queryParameters">参数表</param>
        /// <returns></returns>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            // Each entry is one select column, and the first carries "distinct" so the joined list
            // opens with SELECT distinct. The last four are correlated subqueries that sum
            // BaseQuantity or Amount over the stock lines matching the outer row. They are wrapped
            // in isnull so an item with no matching lines reports 0 rather than null.
            string[] selectFieldArr ={
                                         " distinct [RDRecordDetailDTO].IdInventory as IdInventory"
                                         ,"Inventory.Code as InventoryCode"
                                         ,"Inventory.Name as InventoryName"
                                         ,"Inventory.Specification as InventorySpecification"
                                         ,"BaseUnit.Name as UnitName"
                                         ,"BaseUnit.ID as UnitID"
                                         ,"RDRecordDetailDTO.freeItem0 as FreeItem0"
                                         ,"RDRecordDetailDTO.freeItem1 as FreeItem1"
                                         ,"RDRecordDetailDTO.freeItem2 as FreeItem2"
                                         ,"RDRecordDetailDTO.freeItem3 as FreeItem3"
                                         ,"RDRecordDetailDTO.freeItem4 as FreeItem4"
                                         ,"RDRecordDetailDTO.freeItem5 as FreeItem5"
                                         ,"RDRecordDetailDTO.freeItem6 as FreeItem6"
                                         ,"RDRecordDetailDTO.freeItem7 as FreeItem7"
                                         ,"RDRecordDetailDTO.freeItem8 as FreeItem8"
                                         ,"RDRecordDetailDTO.freeItem9 as FreeItem9"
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
                //采购入库查询sql
                                         ,@"
                    isnull((SELECT SUM(isnull(TmpRDRecordDetailDTO.BaseQuantity,0)) from ST_RDRecord_b TmpRDRecordDetailDTO
                    Inner JOIN ST_RDRecord RDRecord ON TmpRDRecordDetailDTO.idRDRecordDTO= RDRecord.id and RDRecord.rddirectionflag=1 and RDRecord.idVoucherType='71778230-49C1-4C8A-8AFB-1C462CDFB3ED' 
                    WHERE  {CommonCondition} {OtherDispatch.VoucherState}),0)          
                 as  PurchaseReceiveQuantity"
                                        ,@"
                    isnull((SELECT SUM(isnull(TmpRDRecordDetailDTO.Amount,0)) FROM  ST_RDRecord_b TmpRDRecordDetailDTO 
                    Inner JOIN ST_RDRecord RDRecord ON TmpRDRecordDetailDTO.idRDRecordDTO= RDRecord.id and RDRecord.rddirectionflag=1 and RDRecord.idVoucherType='71778230-49C1-4C8A-8AFB-1C462CDFB3ED' 
                    WHERE {CommonCondition} {OtherDispatch.VoucherState}),0)          
                 as  PurchaseReceiveAmount"
                //销售出货单
                                        ,@"
                    isnull((SELECT SUM(isnull(TmpRDRecordDetailDTO.BaseQuantity,0)) FROM  ST_RDRecord_b TmpRDRecordDetailDTO
                    Inner JOIN ST_RDRecord RDRecord ON TmpRDRecordDetailDTO.idRDRecordDTO= RDRecord.id and RDRecord.rddirectionflag=0 and RDRecord.idVoucherType='21EA9921-40C1-46EB-BF55-2DF64C7CDDFB' 
                    WHERE {CommonCondition} {OtherReceive.VoucherState}),0)          
                 as SaleOutQuantity"
                                        ,@"
                    isnull((SELECT SUM(isnull(TmpRDRecordDetailDTO.Amount,0)) FROM  ST_RDRecord_b TmpRDRecordDetailDTO
                    Inner JOIN ST_RDRecord RDRecord ON TmpRDRecordDetailDTO.idRDRecordDTO= RDRecord.id and RDRecord.rddirectionflag=0 and RDRecord.idVoucherType='21EA9921-40C1-46EB-BF55-2DF64C7CDDFB' 
                    WHERE {CommonCondition} {OtherReceive.VoucherState}),0)          
                 as SaleOutAmount"
                                     };

            // The comma join keeps the placeholders inside the subqueries as plain text until the
            // Replace calls below.
            string selectFields = string.Join(",", selectFieldArr);

            // Outer rows come from stock record lines, and the left joins keep a line even when
            // its header, inventory or unit row is missing, leaving those columns null.
            string sql = @"SELECT " + selectFields + @"
                         FROM [ST_RDRecord_b] [RDRecordDetailDTO]
                             LEFT OUTER JOIN [ST_RDRecord] [RDRecord] on [RDRecord].id=[RDRecordDetailDTO].idRDRecordDTO
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [Inventory].id=[RDRecordDetailDTO].idinventory
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [BaseUnit].id=[RDRecordDetailDTO].idbaseunit ";


            // Throws if TreeNodeType is absent from the dictionary or holds null, so callers must
            // always supply it.
            string strTreeType = queryParameters["TreeNodeType"].ToString();
            if (!string.IsNullOrEmpty(strTreeType)&&strTreeType.Equals("SaleOrder")) {
                // Only the "SaleOrder" tree node adds this clause, which limits each subquery to
                // lines of the same sale order as the outer row. It still holds placeholders,
                // which GetCommonConditionString fills, and it must be set before the
                // {CommonCondition} replace below reads it.
                this.isSaleOrderRoot = " and {tmpTableName}.saleOrderId={mainTableName}.saleOrderId ";
            }

            //销售出库和采购入库
            sql = sql.Replace("{CommonCondition}", GetCommonConditionString("TmpRDRecordDetailDTO", "RDRecordDetailDTO"));
            // Replace swaps every occurrence, so one call fills this placeholder in both
            // subqueries of the pair. The result starts with " and " or is empty, so it can follow
            // the common condition directly.
            sql = sql.Replace("{OtherDispatch.VoucherState}", GetUnAuditWhereString(VoucherType.OtherDispatchVoucher, 
                                                                                       "RDRecord", 
                                                                                       queryParameters));

            sql = sql.Replace("{OtherReceive.VoucherState}", GetUnAuditWhereString(VoucherType.OtherReceive,
                                                                                    "RDRecord",
                                                                                    queryParameters));


            // The list always holds the sale-order filter, so the WHERE is always written and the
            // " and ..." clauses appended next have a clause to attach to.
            List<string> whereStrList = new List<string>();
            whereStrList.Add(GetSaleOrderInWhereString(queryParameters));

            
            if (whereStrList.Count > 0)
            {
                sql = sql + " WHERE " + string.Join(" AND ", whereStrList.ToArray());
            }

            // Restricts outer rows to the same two voucher type ids the subqueries sum over, so an
            // item appears only if it has lines of at least one of them.
            string temp = " and ([RDRecord].idVoucherType ='71778230-49C1-4C8A-8AFB-1C462CDFB3ED' or [RDRecord].idVoucherType ='21EA9921-40C1-46EB-BF55-2DF64C7CDDFB') ";
            sql += temp;


            // {CommonVoucherWhere} sits ahead of GROUP BY so the state filter joins the WHERE.
            // Grouping by saleOrderId lets the correlated subqueries refer to
            // [RDRecordDetailDTO].saleOrderId. Because that column is not selected, several groups
            // for one item can give identical rows, which distinct folds into one unless their
            // totals differ, as they can when the sale-order clause is set.
            string strWhere="  {CommonVoucherWhere}  GROUP BY [RDRecordDetailDTO].saleOrderId,[RDRecordDetailDTO].IdInventory,Inventory.Code,Inventory.Name,Inventory.Specification,[RDRecordDetailDTO].idbaseunit,"
                            + @"
freeItem0,freeItem1,freeItem2,freeItem3,freeItem4,freeItem5,freeItem6,freeItem7,freeItem8,freeItem9,
Inventory.Priuserdefnvc1,Inventory.Priuserdefdecm1,Inventory.Priuserdefnvc2,Inventory.Priuserdefdecm2,
Inventory.Priuserdefnvc3,Inventory.Priuserdefdecm3,Inventory.Priuserdefnvc4,Inventory.Priuserdefdecm4,
Inventory.Priuserdefdecm4,Inventory.Priuserdefnvc5,Inventory.Priuserdefdecm5,BaseUnit.Name,BaseUnit.ID ";



            sql += strWhere;


            //送货单属于审核未关闭状态   退货单属于关闭状态
            //“含未审核”和“含关闭”不选时， 未审核和关闭状态下的其他收发单据不统计数量和金额；
            //“含未审核”选中、“含关闭”不选时， 已审核状态下的其他收发单据统计数量和金额
            //“含未审核”不选、“含关闭”选中时， 未审核状态下的其他收发单据不统计数量和金额
            //“含未审核”和“含关闭”都选中时， 所有状态下的其他收发单据统计数量和金额
            if (!queryParameters.ContainsKey("ContainsUnAudit")) {
                // Only the presence of the two keys matters, not their values. The first Replace
                // that finds the placeholder removes it, so only one block takes effect. Neither
                // key: first block, first state id only. Only ContainsClose: first block, either
                // state id. Only ContainsUnAudit: second block, second state id excluded. Both:
                // third block, no state filter. These filters touch only the outer rows.
                sql = sql.Replace("{CommonVoucherWhere}", queryParameters.ContainsKey("ContainsClose")
                    ? " and (RDRecord.VoucherState='cb61249f-8222-44e0-b177-61fbc108ab61' OR RDRecord.VoucherState='fddc74ed-4027-4575-9cbb-7bf27965ee9b')"
                    : " and RDRecord.VoucherState='cb61249f-8222-44e0-b177-61fbc108ab61'");
            }

            if (!queryParameters.ContainsKey("ContainsClose")) {
                sql = sql.Replace("{CommonVoucherWhere}", " and RDRecord.VoucherState <> 'fddc74ed-4027-4575-9cbb-7bf27965ee9b'");
            }

            if (queryParameters.ContainsKey("ContainsUnAudit") && queryParameters.ContainsKey("ContainsClose")) {
                sql = sql.Replace("{CommonVoucherWhere}", " and 1 = 1  ");
            }


            DBSession dbsession = DBSessionFactory.getDBSession();
            // The finished SQL runs as one statement and its rows are returned unchanged.
            return dbsession.findDataTable(sql);
        
        }

        /// <summary>
        /// 获得未审核的where字符串
        /// </summary>
        /// <param name="voucherType"></param>
        /// <param name="voucherHeader"></param>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        protected override string GetUnAuditWhereString(VoucherTypeDTO voucherType, string voucherHeader, Dictionary<string, object> queryParameters)
        {
            // The base clause is built for the voucher type and alias passed in, and this override
            // only prefixes it.
            string unAuditWhere = base.GetUnAuditWhereString(voucherType, voucherHeader, queryParameters);

            //加and字符串
            if (unAuditWhere != string.Empty)
            {
                // The " and " prefix lets the clause follow {CommonCondition} straight inside a
                // subquery WHERE. An empty base result stays empty, so nothing dangling is left.
                return " and " + unAuditWhere;
            }

            return unAuditWhere;
        }

        /// <summary>
        /// 获得销售订单过滤条件where string
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        protected override string GetSaleOrderInWhereString(Dictionary<string, object> queryParameters)
        {
            string SaleOrderDetailIdSql = GetSaleOrderDetailIdSql(queryParameters, "");
            // The sale-order filter is an IN over SQL text from the inherited
            // GetSaleOrderDetailIdSql, so outer rows keep only stock lines whose SaleOrderDetailID
            // appears in it.
            return "[RDRecordDetailDTO].SaleOrderDetailID IN (" + SaleOrderDetailIdSql + ")";
        }

        /// <summary>
        /// 共用的条件
        /// </summary>
        /// <param name="tmpTableName"></param>
        /// <param name="mainTableName"></param>
        /// <returns></returns>
        private string GetCommonConditionString(string tmpTableName, string mainTableName) {
            // Matches a subquery line to the outer row on inventory, base unit and all ten free
            // items. isnull(...,0) makes two nulls equal: null and null give 0=0 and match, null
            // and 5 give 0=5 and do not, and a stored 0 also matches null. The last test names the
            // subquery alias literally, so callers must pass "TmpRDRecordDetailDTO" as
            // tmpTableName.
            string str = @"{tmpTableName}.idinventory={mainTableName}.idinventory and 
                                    {tmpTableName}.idbaseunit={mainTableName}.idbaseunit and 
                                    isnull({tmpTableName}.freeItem0,0)=isnull({mainTableName}.freeItem0,0) and
                                    isnull({tmpTableName}.freeItem1,0)=isnull({mainTableName}.freeItem1,0) and
                                    isnull({tmpTableName}.freeItem2,0)=isnull({mainTableName}.freeItem2,0) and
                                    isnull({tmpTableName}.freeItem3,0)=isnull({mainTableName}.freeItem3,0) and
                                    isnull({tmpTableName}.freeItem4,0)=isnull({mainTableName}.freeItem4,0) and
                                    isnull({tmpTableName}.freeItem5,0)=isnull({mainTableName}.freeItem5,0) and
                                    isnull({tmpTableName}.freeItem6,0)=isnull({mainTableName}.freeItem6,0) and
                                    isnull({tmpTableName}.freeItem7,0)=isnull({mainTableName}.freeItem7,0) and
                                    isnull({tmpTableName}.freeItem8,0)=isnull({mainTableName}.freeItem8,0) and
                                    isnull({tmpTableName}.freeItem9,0)=isnull({mainTableName}.freeItem9,0) and 
                                    TmpRDRecordDetailDTO.saleorderdetailid is not null
                                 ";

            // Appended before the replacements so the placeholders inside isSaleOrderRoot are
            // filled by the same two Replace calls.
            str += this.isSaleOrderRoot;

            str = str.Replace("{tmpTableName}", tmpTableName);
            str = str.Replace("{mainTableName}", mainTableName);

            
            return str;
            
        
        }

    }
}
