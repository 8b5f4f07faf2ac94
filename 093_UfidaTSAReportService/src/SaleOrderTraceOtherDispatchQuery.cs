/*
 * Builds and runs the sale-order trace query for outbound ST_RDRecord detail rows linked to the
 * selected sale order lines. Query collects the WHERE predicates: the sale-order IN subquery from
 * GetSaleOrderInWhereString, a fixed voucher-type ID, and an optional unaudit predicate from the
 * base class. It joins them with AND and hands them, with the select list from GetSelectFields, to
 * FindDetailTable, which wraps everything in one SELECT DISTINCT and runs it through a DBSession.
 * The constructor must set menuCode and headerRoleName first, because GetSelectFields and the
 * unaudit predicate read them.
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
   public class SaleOrderTraceOtherDispatchQuery:SaleOrderTraceSaleQuery
    {
       /// <summary>
       /// Runs after base(), so these assignments replace whatever the base constructor put in the
       /// shared fields. menuCode becomes the MenuCode column value and headerRoleName the alias
       /// handed to the unaudit predicate.
       /// </summary>
       public SaleOrderTraceOtherDispatchQuery()
           : base()
        {
            this.headerRoleName = "RDRecord";
            this.detailDTOName = "RDRecordDetailDTO";
            this.voucherType = DTO.VoucherType.OtherDispatchVoucher.Name;
            this.origTaxAmountName = "Amount";
            this.customerRoleName = "Partner";
            this.menuCode = "ST1024";
        }


       protected override string GetSelectFields()
       {
           // Each item is written against the aliases declared in FindDetailTable's FROM text, so
           // renaming an alias there needs the same change here. MenuCode='{menuCode}' uses the
           // T-SQL alias = expression form, which gives a constant column. isnull makes missing
           // quantity or amount come back as 0 rather than NULL.
           string[] arrField ={"RDRecordDetailDTO.ID as VoucherDetailID",
                                    "RDRecord.ID as VoucherID",
           "MenuCode='{menuCode}'",
           "case when RDRecord.idsourcevouchertype='9CDE6B76-266C-47F3-AAF6-347D3B23F10B' and RDRecord.rdDirectionFlag=0 then '调拨出库单' else '其他出库单' end as VoucherType",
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

           // Turns the items into one comma-separated select list, e.g. {"a as X","b as Y"}
           // becomes "a as X,b as Y".
           string strFields = String.Join(",", arrField);

           // Plain text substitution. With menuCode "ST1024" the item becomes MenuCode='ST1024',
           // so every returned row carries that code.
           strFields = strFields.Replace("{menuCode}", this.menuCode);

           return strFields;
       }

       /// <summary>
       /// Each list entry must be a complete predicate on its own, because the entries are only
       /// glued together with " AND ". Their order does not affect the result.
       /// </summary>
       public override DataTable Query(Dictionary<string, object> queryParameters)
       {
           string selectFields = GetSelectFields();
           List<string> lstWhere = new List<string>();
           string whereString = GetSaleOrderInWhereString(queryParameters);
           lstWhere.Add(whereString);
           // Keeps only records whose idVoucherType equals the other-dispatch voucher type ID,
           // which is embedded as a quoted string literal.
           string idVoucherType = "idVoucherType='" + DTO.VoucherType.OtherDispatchVoucher.ID + "'";
           lstWhere.Add(idVoucherType);

           // Receives the header alias so that the returned predicate can refer to RDRecord
           // columns. It may return null or empty when no unaudit restriction applies.
           string unAuditWhereString = this.GetUnAuditWhereString(  DTO.VoucherType.OtherDispatchVoucher ,this.headerRoleName, queryParameters);
           // Skipping an empty predicate keeps the joined text from containing an empty term
           // between two ANDs.
           if (!string.IsNullOrEmpty(unAuditWhereString))
           {
               lstWhere.Add(unAuditWhereString);
           }
        
           string whereOql = String.Join(" AND ", lstWhere.ToArray());
           return this.FindDetailTable(selectFields, whereOql);//执行查询，并获取DataTable
       }

       /// <summary>
       /// Every join is LEFT OUTER from the detail table, so a detail row survives even when its
       /// header, warehouse, inventory, organ, unit or business-type lookup is missing. Those
       /// columns then come back NULL.
       /// </summary>
       private DataTable FindDetailTable(string selectFields, string whereOql)
       {
           string tableStr = @"[ST_RDRecord_b] [RDRecordDetailDTO]
                             --LEFT OUTER JOIN [ST_RDRecordSourceRelation] [RDRecordSourceRelations] on [RDRecordDetailDTO].id=[RDRecordSourceRelations].idRDRecordDetailDTO
                             LEFT OUTER JOIN [ST_RDRecord] [RDRecord] on [RDRecordDetailDTO].idRDRecordDTO=[RDRecord].id
                             LEFT OUTER JOIN [AA_Partner] [RDRecord.Partner] on [RDRecord].idpartner=[RDRecord.Partner].id
                             LEFT OUTER JOIN [AA_Warehouse] [Warehouse] on [Warehouse].id=[RDRecordDetailDTO].idwarehouse
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [RDRecordDetailDTO].idinventory=[Inventory].id
                              LEFT OUTER JOIN  [AA_MarketingOrgan] [RDRecord.MarketingOrgan] on [RDRecord.MarketingOrgan].id =[RDRecord].idmarketingOrgan
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [RDRecordDetailDTO].idbaseunit=[BaseUnit].id
                            left outer join AA_BusiType busitype on busitype.id=[RDRecordDetailDTO].idbusiTypeByMergedFlow ";

           // DISTINCT removes identical result rows.
           string findDataTableOql = "select distinct " + selectFields + " from " + tableStr;

           // When called from Query, the where text always holds at least the sale-order and
           // voucher-type predicates, so this branch always runs there. The extra condition keeps
           // records with a NULL source voucher type and drops records whose source type equals
           // the fixed ID.
           if (whereOql != String.Empty)
           {
               findDataTableOql +=
                   " where " + whereOql
                   + " and (rdrecord.idsourcevouchertype is null or (rdrecord.idsourcevouchertype is not null and rdrecord.idsourcevouchertype <> '9CDE6B76-266C-47F3-AAF6-347D3B23F10B')) ";
           }
           // Obtains a session from the factory on each call and runs the assembled text as-is.
           DBSession dbSession = DBSessionFactory.getDBSession();
           return dbSession.findDataTable(findDataTableOql);
       }

       /// <summary>
       /// 获取其他出库单销售订单in条件
       /// </summary>
       protected override string GetSaleOrderInWhereString(Dictionary<string, object> queryParameters)
       {
           // The returned text is placed inside IN (...), so it has to select a single column of
           // sale order detail IDs. The second argument is passed as an empty string.
           string getSaleOrderDetailIdSql = this.GetSaleOrderDetailIdSql(queryParameters, "");
           //销售订单的where条件
           string whereString = "SaleOrderDetailId IN (" + getSaleOrderDetailIdSql + ")";
           return whereString;
       }

    }
}
