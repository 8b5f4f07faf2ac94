/*
 * Builds and runs the sale-order trace query for inbound ST_RDRecord detail rows linked to the
 * selected sale order lines, on top of SaleOrderTracePurchaseQuery. The constructor fills the
 * shared base fields. Query then combines a sale-order IN predicate, a fixed voucher-type
 * predicate and an optional unaudit predicate with AND. FindDetailTable appends that text,
 * together with a fixed source-type condition, to a SELECT DISTINCT over the detail table and its
 * lookups, and executes it. The result is a DataTable whose columns are named by the aliases in
 * GetSelectFields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.SA.Report.Service
{
   public class SaleOrderTraceOtherReceiveQuery:SaleOrderTracePurchaseQuery
    {
       /// <summary>
       /// Assigns the base-class fields after base() has run. menuCode "ST1004" is what
       /// GetSelectFields writes into the MenuCode column, and headerRoleName is passed to the
       /// unaudit predicate.
       /// </summary>
       public SaleOrderTraceOtherReceiveQuery()
           : base()
        {
            this.headerRoleName = "RDRecord"; 
            this.detailDTOName = "RDRecordDetailDTO";
              this.voucherType = DTO.VoucherType.OtherReceive.Name;
            this.origTaxAmountName = "Amount";
            this.customerRoleName = "Partner";
            this.menuCode = "ST1004";
        }


       protected override string GetSelectFields()
       {
           // Column aliases here define the DataTable's column names, so callers reading the
           // result depend on them. The table prefixes must match the aliases declared in
           // FindDetailTable. The inventory ID appears twice, as InventoryID and as IdInventory.
           string[] arrField ={"Inventory.ID as InventoryID",
           "RDRecordDetailDTO.ID as VoucherDetailID",
                                    "RDRecord.ID as VoucherID",
           "MenuCode='{menuCode}'",
           "case when RDRecord.idsourcevouchertype='9CDE6B76-266C-47F3-AAF6-347D3B23F10B' and RDRecord.rdDirectionFlag=1 then '调拨入库单' else '其他入库单' end as VoucherType",
           "busitype.name as BusiType",
           "CAST(RDRecord.VoucherDate as nvarchar(10)) as VoucherDate",
           "RDRecord.Code as Code",
           "Warehouse.Code as WarehouseCode",
           "Warehouse.Name as WarehouseName",
           "Inventory.id as IdInventory",
           "Inventory.Code as InventoryCode",
           "Inventory.Name as InventoryName",
           "Inventory.Specification as InventorySpecification",
           "RDRecordDetailDTO.freeItem0 as FreeItem0",
           "RDRecordDetailDTO.freeItem1 as FreeItem1",
           "RDRecordDetailDTO.freeItem2 as FreeItem2",
           "RDRecordDetailDTO.freeItem3 as FreeItem3",
           "RDRecordDetailDTO.freeItem4 as FreeItem4",
           "RDRecordDetailDTO.freeItem5 as FreeItem5",
           "RDRecordDetailDTO.freeItem6 as FreeItem6",
           "RDRecordDetailDTO.freeItem7 as FreeItem7",
           "RDRecordDetailDTO.freeItem8 as FreeItem8",
           "RDRecordDetailDTO.freeItem9 as FreeItem9",
           "[RDRecord.MarketingOrgan].Code as marketingOrganCode",
           "[RDRecord.MarketingOrgan].Name as marketingOrganName",
           
           "Inventory.priuserdefnvc1 as InventoryPriuserdefnvc1",
            "Inventory.priuserdefdecm1 as InventoryPriuserdefdecm1",
           "Inventory.priuserdefnvc2 as InventoryPriuserdefnvc2",
           "Inventory.priuserdefdecm2 as InventoryPriuserdefdecm2",
           "Inventory.priuserdefnvc3 as InventoryPriuserdefnvc3",
           "Inventory.priuserdefdecm3 as InventoryPriuserdefdecm3",
           "Inventory.priuserdefnvc4 as InventoryPriuserdefnvc4",
           "Inventory.priuserdefdecm4 as InventoryPriuserdefdecm4",
           "Inventory.priuserdefnvc5 as InventoryPriuserdefnvc5",
           "Inventory.priuserdefdecm5 as InventoryPriuserdefdecm5",
           "BaseUnit.Name as UnitName",
           "Batch",
           "isnull(RDRecordDetailDTO.BaseQuantity,0) as Quantity",
           "isnull(RDRecordDetailDTO.Amount,0) as CostAmount"
           };

           // Joins the items with commas, e.g. {"x as A","y as B"} gives "x as A,y as B".
           string strFields = String.Join(",", arrField);

           if (!string.IsNullOrEmpty(voucherType))
           {
               strFields = strFields.Replace("{voucherTypeName}", this.voucherType);
           }
           // With menuCode "ST1004" the item becomes MenuCode='ST1004', a constant column via the
           // T-SQL alias = expression form.
           strFields = strFields.Replace("{menuCode}", this.menuCode);

           return strFields;
       }

       /// <summary>
       /// Every entry added to lstWhere must stand alone as a predicate, since the entries are only
       /// joined with " AND ".
       /// </summary>
       public override DataTable Query(Dictionary<string, object> queryParameters)
       {
           string selectFields = GetSelectFields();
           List<string> lstWhere = new List<string>();
           string whereString = GetSaleOrderInWhereString(queryParameters);
           lstWhere.Add(whereString);
           // Limits the rows to records of the other-receive voucher type, matched by its ID as a
           // quoted literal.
           string idVoucherType = "idVoucherType='" + DTO.VoucherType.OtherReceive.ID + "'";
           lstWhere.Add(idVoucherType);

           // Called with the header alias so that the predicate can refer to RDRecord columns. It
           // is added below only when non-empty.
           string unAuditWhereString = this.GetUnAuditWhereString(DTO.VoucherType.OtherReceive, this.headerRoleName, queryParameters);
           if (!string.IsNullOrEmpty(unAuditWhereString))
           {
               lstWhere.Add(unAuditWhereString);
           }

           // With three entries p1, p2, p3 this gives "p1 AND p2 AND p3". Because there are at
           // least two entries, the text is never empty.
           string whereOql = String.Join(" AND ", lstWhere.ToArray());
           return this.FindDetailTable(selectFields, whereOql);//执行查询，并获取DataTable
       }

       /// <summary>
       /// The joins are all LEFT OUTER starting from ST_RDRecord_b, so a detail row whose lookups
       /// fail is still returned, with NULLs in the looked-up columns. Business type comes from the
       /// detail's idbusiTypeByMergedFlow.
       /// </summary>
       private DataTable FindDetailTable(string selectFields, string whereOql)
       {
           string tableStr = @"[ST_RDRecord_b] [RDRecordDetailDTO]
                             --LEFT OUTER JOIN [ST_RDRecordSourceRelation] [RDRecordSourceRelations] on [RDRecordDetailDTO].id=[RDRecordSourceRelations].idRDRecordDetailDTO
                             LEFT OUTER JOIN [ST_RDRecord] [RDRecord] on [RDRecordDetailDTO].idRDRecordDTO=[RDRecord].id
                             LEFT OUTER JOIN [AA_Partner] [RDRecord.Partner] on [RDRecord].idpartner=[RDRecord.Partner].id
                             LEFT OUTER JOIN [AA_Warehouse] [Warehouse] on [Warehouse].id=[RDRecordDetailDTO].idwarehouse
                             LEFT OUTER JOIN  [AA_MarketingOrgan] [RDRecord.MarketingOrgan] on [RDRecord.MarketingOrgan].id =[RDRecord].idmarketingOrgan
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [RDRecordDetailDTO].idinventory=[Inventory].id
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [RDRecordDetailDTO].idbaseunit=[BaseUnit].id
                            left outer join AA_BusiType busitype on busitype.id=[RDRecordDetailDTO].idbusiTypeByMergedFlow ";


           // DISTINCT collapses rows that are identical in every selected column.
           string findDataTableOql = "select distinct " + selectFields + " from " + tableStr;

           // Reached with non-empty text whenever Query is the caller. The added condition keeps
           // records with no source voucher type and excludes records whose source type equals the
           // fixed ID.
           if (whereOql != String.Empty)
           {
               findDataTableOql += 
                   " where " + whereOql 
                   + " and (rdrecord.idsourcevouchertype is null or (rdrecord.idsourcevouchertype is not null and rdrecord.idsourcevouchertype <> '9CDE6B76-266C-47F3-AAF6-347D3B23F10B')) ";
           }
           // A DBSession is taken from the factory for each query, and the table it returns is
           // passed straight back.
           DBSession dbSession = DBSessionFactory.getDBSession();
           return dbSession.findDataTable(findDataTableOql);
       }

       /// <summary>
       /// 获取入库单销售订单in条件
       /// </summary>
       protected override string GetSaleOrderInWhereString(Dictionary<string, object> queryParameters)
       {
           // Qualified with the RDRecordDetailDTO alias so the column is read from the detail
           // table. The subquery text must return one column of sale order detail IDs to be valid
           // inside IN.
           string getSaleOrderDetailIdSql = this.GetSaleOrderDetailIdSql(queryParameters, "");
           //销售订单的where条件
           string whereString = "[RDRecordDetailDTO].SaleOrderDetailId IN (" + getSaleOrderDetailIdSql + ")";
           return whereString;
       }

    }
}
