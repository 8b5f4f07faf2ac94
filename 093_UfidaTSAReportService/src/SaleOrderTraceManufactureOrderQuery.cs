/*
 * Lists the detail lines of manufacture orders tied to the queried sale order lines, one row per
 * distinct combination of the selected columns. Query takes the inherited sale-order condition and
 * retargets it to the order line's saleOrderDetailId. It adds the inherited voucher-state
 * condition when that is non-empty, and passes both, joined with AND, to FindDetailTable.
 * FindDetailTable wraps them in a fixed chain of left joins over the order header, unit,
 * department, person, marketing organ, item and warehouse. It then runs the text through a
 * DBSession.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Dal;
using System.Data;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 制单报表查询
    /// </summary>
    public class SaleOrderTraceManufactureOrderQuery : AbstractSaleOrderTraceQuery
    {
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            #region 明细表字段
            // "MenuCode='mp05'" uses T-SQL's alias = expression form, so every row gets a constant
            // MenuCode column. VoucherType is filled the same way from
            // VoucherType.ManufactureOrder.Name. ManHour and CostAmount are null here, which keeps
            // the column names and order the same as in SaleOrderTraceProductReceiveQuery, where
            // they come from the receipt line.
            string[] detailFields ={
                                 "Inventory.ID as IdInventory",
                                 "ManufactureOrderDetailDTO.ID as VoucherDetailID",
                                 "ManufactureOrder.ID as VoucherID",
                                  "MenuCode='mp05'",
                                 "VoucherType='" + VoucherType.ManufactureOrder.Name + "'",
                                 "CAST(ManufactureOrder.VoucherDate as nvarchar(10)) as VoucherDate",
                                 "ManufactureOrder.Code as Code",
                                 "Warehouse.Code as WarehouseCode",
                                 "Warehouse.Name as WarehouseName",
                                 "Department.Name as DepartmentName",
                                 "Person.Name as ClerkName",
                                 "Inventory.Code as InventoryCode",
                                 "Inventory.Name as InventoryName",
                                 "Inventory.Specification as InventorySpecification",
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
                                 "[ManufactureOrder.MarketingOrgan].Code as marketingOrganCode",
                                 "[ManufactureOrder.MarketingOrgan].Name as marketingOrganName",
                                 "Inventory.Priuserdefnvc1 as InventoryPriuserdefnvc1",
                                 "Inventory.Priuserdefdecm1 as InventoryPriuserdefdecm1",
                                 "Inventory.Priuserdefnvc2 as InventoryPriuserdefnvc2",
                                 "Inventory.Priuserdefdecm2 as InventoryPriuserdefdecm2",
                                 "Inventory.Priuserdefnvc3 as InventoryPriuserdefnvc3",
                                 "Inventory.Priuserdefdecm3 as InventoryPriuserdefdecm3",
                                 "Inventory.Priuserdefnvc4 as InventoryPriuserdefnvc4",
                                 "Inventory.Priuserdefdecm4 as InventoryPriuserdefdecm4",
                                 "Inventory.Priuserdefnvc5 as InventoryPriuserdefnvc5",
                                 "Inventory.Priuserdefdecm5 as InventoryPriuserdefdecm5",
                                 "ManufactureOrderDetailDTO.Batch as Batch",
                                 "Unit.Name as UnitName",
                                 "isnull(ManufactureOrderDetailDTO.BaseQuantity,0) as Quantity",
                                 "null as ManHour",
                                 "null as CostAmount"
            };
            #endregion


            List<string> sqlWhereList = new List<string>();

            // The inherited condition is written against [Trace].SourceVoucherDetailId, and this
            // query has no Trace alias.
            string anotherManufactureOrderWhereString = GetSaleOrderInWhereString(queryParameters);
            // The text is pointed at the order line's own saleOrderDetailId. Replace is
            // case-sensitive, so only that exact spelling is rewritten.
            anotherManufactureOrderWhereString = anotherManufactureOrderWhereString.Replace("[Trace].SourceVoucherDetailId", "manufactureorderdetaildto.saleOrderDetailId");
            sqlWhereList.Add(anotherManufactureOrderWhereString);


            // The condition is only added when non-empty. An empty entry would leave a dangling
            // AND after the join below.
            string manufactureOrderUnAuditWhere = base.GetUnAuditWhereString(VoucherType.ManufactureOrder, "ManufactureOrder", queryParameters);
            if (!string.IsNullOrEmpty(manufactureOrderUnAuditWhere))
            {
                sqlWhereList.Add(manufactureOrderUnAuditWhere);
            }

            // With a single entry, no AND is produced.
            string whereString = string.Join(" AND ", sqlWhereList.ToArray());


            DataTable manufactureOrderDetailTable = FindDetailTable(string.Join(",", detailFields), whereString);

            return manufactureOrderDetailTable;
        }

        /// <summary>
        /// Every join is a left outer join. An order line whose unit, department, person, item or
        /// warehouse cannot be found still appears, with nulls in those columns.
        /// </summary>
        public DataTable FindDetailTable(string selectFields, string whereOql)
        {
            string fromString = @" MP_ManufactureOrder_b ManufactureOrderDetailDTO 
                             LEFT OUTER JOIN MP_ManufactureOrder ManufactureOrder on ManufactureOrderDetailDTO.idManufactureOrderDTO=ManufactureOrder.id
                             LEFT OUTER JOIN AA_Unit Unit on ManufactureOrderDetailDTO.idunit=Unit.id
                             LEFT OUTER JOIN AA_Department Department on ManufactureOrder.iddepartment=Department.id
                             LEFT OUTER JOIN AA_Person Person on ManufactureOrder.idPerson=Person.id
                             LEFT OUTER JOIN  [AA_MarketingOrgan] [ManufactureOrder.MarketingOrgan] on [ManufactureOrder.MarketingOrgan].id =[ManufactureOrder].idmarketingOrgan
                             LEFT OUTER JOIN AA_Inventory Inventory on ManufactureOrderDetailDTO.idinventory=Inventory.id
                             LEFT OUTER JOIN AA_Warehouse Warehouse on ManufactureOrderDetailDTO.idwarehouse=Warehouse.id";


            // Distinct collapses rows that match in every selected column. Since VoucherDetailID
            // is selected, rows for different order lines never collapse.
            string queryString = "select distinct " + selectFields + " from " + fromString;
            // An empty condition sends the query without a WHERE, which lists every manufacture
            // order line.
            if (whereOql != string.Empty)
            {
                queryString += " where " + whereOql;
            }
            DBSession dbSession = DBSessionFactory.getDBSession();

            return dbSession.findDataTable(queryString);
        }



    }



}
