/*
 * Builds and runs the sale-order trace query for ST_RDRecord detail rows that carry the fixed
 * source voucher type ID and point to an ST_TransVoucher_b line through sourceVoucherDetailId. The
 * sale order filter is applied to that source line, and the reported voucher ID, date, code and
 * type name come from the source voucher header rather than from the record. Query assembles the
 * AND-joined predicates, GetSelectFields provides the column list, and FindDetailTable adds the
 * source joins and the source-type condition before executing through a DBSession.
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
    public class SaleOrderTraceOtherStockQuery:SaleOrderTracePurchaseQuery
    {
        /// <summary>
        /// Fills the base-class fields after base(). voucherType is set to the other-receive name,
        /// and menuCode is "ST1031".
        /// </summary>
        public SaleOrderTraceOtherStockQuery()
            : base()
        {
            this.headerRoleName = "RDRecord";
            this.detailDTOName = "RDRecordDetailDTO";
            this.voucherType = DTO.VoucherType.OtherReceive.Name;
            this.origTaxAmountName = "Amount";
            this.customerRoleName = "Partner";
            this.menuCode = "ST1031";
        }


        /// <summary>
        /// VoucherID, VoucherDate and Code come from the transvoucher header, and VoucherType is
        /// the SM_VoucherType name. These columns therefore describe the source voucher, and they
        /// are NULL when the source detail lookup finds no row. Batch is qualified with the detail
        /// alias.
        /// </summary>
        protected virtual string GetSelectFields()
        {
            string[] arrField ={"Inventory.ID as IdInventory",
           "RDRecordDetailDTO.ID as VoucherDetailID",
           "transvoucher.id as VoucherID",
           "MenuCode='{menuCode}'",
           "sm_vouchertype.name as VoucherType",
           "busitype.name as BusiType",
           "CAST(transvoucher.VoucherDate as nvarchar(10)) as VoucherDate",
           "transvoucher.Code as Code",
           "Warehouse.Code as WarehouseCode",
           "Warehouse.Name as WarehouseName",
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
           "RDRecordDetailDTO.Batch",
           "isnull(RDRecordDetailDTO.BaseQuantity,0) as Quantity",
           "isnull(RDRecordDetailDTO.Amount,0) as CostAmount"
           };

            // Produces a comma-separated list, e.g. {"a as X","b as Y"} gives "a as X,b as Y".
            string strFields = String.Join(",", arrField);

            // Writes the literal "ST1031" rather than reading this.menuCode. Both currently hold
            // the same value, but changing one does not change the other.
            strFields = strFields.Replace("{menuCode}", "ST1031");

            return strFields;
        }

        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            string selectFields = GetSelectFields();
            List<string> lstWhere = new List<string>();
            string whereString = GetSaleOrderInWhereString(queryParameters);
            lstWhere.Add(whereString);
            // Qualified with the RDRecord alias because the joined transvoucher header also has an
            // idvouchertype column, so an unqualified name would be ambiguous. Either of two fixed
            // voucher-type IDs is accepted.
            string idVoucherType = " RDRecord.idVoucherType in ('71778230-49C1-4C8A-8AFB-1C462CDFB3ED','21EA9921-40C1-46EB-BF55-2DF64C7CDDFB')";
            lstWhere.Add(idVoucherType);

            // The alias is passed as the literal "RDRecord", which equals the headerRoleName set
            // in the constructor.
            string unAuditWhereString = this.GetUnAuditWhereString(DTO.VoucherType.OtherReceive, "RDRecord", queryParameters);
            if (!string.IsNullOrEmpty(unAuditWhereString))
            {
                lstWhere.Add(unAuditWhereString);
            }

            string whereOql = String.Join(" AND ", lstWhere.ToArray());
            return this.FindDetailTable(selectFields, whereOql);//执行查询，并获取DataTable
        }

        /// <summary>
        /// Protected, so subclasses can call it directly. In that case an empty whereOql skips both
        /// the WHERE clause and the source-type condition.
        /// </summary>
        protected DataTable FindDetailTable(string selectFields, string whereOql)
        {
            // Adds the joins to ST_TransVoucher_b through the detail's sourceVoucherDetailId, to
            // ST_TransVoucher, and to SM_VoucherType. Business type is taken from the record
            // header's idbusitype here.
            string tableStr = @"[ST_RDRecord_b] [RDRecordDetailDTO]
                             --LEFT OUTER JOIN [ST_RDRecordSourceRelation] [RDRecordSourceRelations] on [RDRecordDetailDTO].id=[RDRecordSourceRelations].idRDRecordDetailDTO
                             LEFT OUTER JOIN [ST_RDRecord] [RDRecord] on [RDRecordDetailDTO].idRDRecordDTO=[RDRecord].id
                             LEFT OUTER JOIN [AA_Partner] [RDRecord.Partner] on [RDRecord].idpartner=[RDRecord.Partner].id
                             LEFT OUTER JOIN [AA_Warehouse] [Warehouse] on [Warehouse].id=[RDRecordDetailDTO].idwarehouse
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [RDRecordDetailDTO].idinventory=[Inventory].id
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [RDRecordDetailDTO].idbaseunit=[BaseUnit].id
                             LEFT OUTER JOIN  [AA_MarketingOrgan] [RDRecord.MarketingOrgan] on [RDRecord.MarketingOrgan].id =[RDRecord].idmarketingOrgan
                             LEFT OUTER JOIN ST_TransVoucher_b TransVoucher_b on TransVoucher_b.id=RDRecordDetailDTO.sourceVoucherDetailId
                             left outer join ST_TransVoucher transvoucher on transvoucher.id=transvoucher_b.idTransVoucherDTO
                             left outer join SM_VoucherType sm_vouchertype
                             on sm_vouchertype.id=transvoucher.idvouchertype
                             left outer join AA_BusiType busiType on RDRecord.idbusitype=busiType.id";


            string findDataTableOql = "select distinct " + selectFields + " from " + tableStr;

            if (whereOql != String.Empty)
            {
                // The reverse of the other record queries: only records whose source voucher type
                // equals the fixed ID are kept. Records with a NULL source type are excluded.
                findDataTableOql += " where " + whereOql + " and RDRecord.idsourcevouchertype='9CDE6B76-266C-47F3-AAF6-347D3B23F10B' ";
            }
            // Gets a session from the factory and runs the finished text unchanged.
            DBSession dbSession = DBSessionFactory.getDBSession();
            return dbSession.findDataTable(findDataTableOql);
        }

        /// <summary>
        /// 获取调拨单的销售订单in条件
        /// </summary>
        protected override string GetSaleOrderInWhereString(Dictionary<string, object> queryParameters)
        {
            // Passes an empty second argument. The returned select must yield one column of sale
            // order detail IDs to fit inside IN.
            string getSaleOrderDetailIdSql = this.GetSaleOrderDetailIdSql(queryParameters, "");
            //销售订单的where条件
            string whereString = "[TransVoucher_b].SaleOrderDetailId IN (" + getSaleOrderDetailIdSql + ")";
            return whereString;
        }
    }
}
