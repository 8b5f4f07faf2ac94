/*
 * Builds SQL text that sums base quantity, sub quantity and an amount column for each warehouse,
 * header department and inventory, reading from a detail table joined to its header table.
 * CommonQuantityGenerator holds one template and fills its placeholders from three overridable
 * properties (row filter, warehouse join, amount column) and from the generic header and detail
 * types. Each subclass changes only some of those properties, so every generator shares the same
 * select list, joins and grouping. Query only puts a set of these generators into a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PD = Ufida.T.SA.DTO;
using AA = Ufida.T.AA.DTO;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.QueryExt.DTO;
using System.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
namespace Ufida.T.SA.Report.Service
{
    public class IOSummaryRtp
    {
        public DataTable Query()
        {
            List<IQuantityGenerator> generators = new List<IQuantityGenerator>();
            generators.Add(new BlueNoPresentQuantityGenerator< PD.SaleDeliveryDTO  , PD.SaleDeliveryDetailDTO >());
            generators.Add(new RedNoPresentQuantityGenerator<PD.SaleDeliveryDTO, PD.SaleDeliveryDetailDTO>());
            generators.Add(new PresentQuantityGenerator<PD.SaleDeliveryDTO, PD.SaleDeliveryDetailDTO>());
            generators.Add(new BlueNoPresentQuantityGenerator<PD.SaleDeliveryDTO, PD.SaleDeliveryDetailDTO>());
            generators.Add(new RedNoPresentQuantityGenerator<PD.SaleDeliveryDTO, PD.SaleDeliveryDetailDTO>());
            generators.Add(new PresentQuantityGenerator<PD.SaleDeliveryDTO, PD.SaleDeliveryDetailDTO>());
            generators.Add(new StoreIoQuantityGenerator());
        return null;
            
        }
               
    }

    /// <summary>
    /// H is the header DTO type and D is the detail DTO type. Generate creates an instance of each
    /// through Activator.CreateInstance&lt;T&gt;, so both need a public parameterless constructor
    /// or that call throws at run time.
    /// </summary>
    public class CommonQuantityGenerator<H,D> :IQuantityGenerator where H : Ufida.T.EAP.Domains.DTO where D : Ufida.T.EAP.Domains.DTO
    {
        public virtual string Generate()
        {
            // Besides the selected columns, the query also groups by expiry date, batch and the
            // ten free items. One warehouse, department and inventory can therefore produce
            // several rows, one for each batch and free-item combination.
            string sql = @"
--数量和金额
select Warehouse.Code,Warehouse.Name, 
<headerRole>_Department.Name,
Inventory.ID,
sum(baseQuantity) as baseQuantity,--主数量
sum(subQuantity) as subQuantity, --辅数量
sum(<detailDTO>.<Amount>) as OrigTaxAmount--金额

from <detailTable> <detailDTO>

left join aa_inventory Inventory on Inventory.ID=<detailDTO>.idInventory
left join <headerTable> <headerRole> on <headerRole>.id=<detailDTO>.id<headerRole>DTO
<leftJoinWarehouse>
left join aa_department <headerRole>_Department on <headerRole>_Department.id=<headerRole>.idDepartment

<where>

group by 
Warehouse.Code,Warehouse.Name,
<headerRole>_Department.Name,
Inventory.ID,
<detailDTO>.expiryDate,<detailDTO>.batch,
<detailDTO>.freeItem0,<detailDTO>.freeItem1,<detailDTO>.freeItem2,<detailDTO>.freeItem3,<detailDTO>.freeItem4,<detailDTO>.freeItem5,<detailDTO>.freeItem6,<detailDTO>.freeItem7,<detailDTO>.freeItem8,<detailDTO>.freeItem9
            ";
               // The three property values are substituted first because their own text contains
               // <detailDTO> and <headerRole> placeholders, which the later replacements then
               // resolve. Moving these lines below those replacements would leave those
               // placeholders in the SQL.
               sql = sql.Replace("<where>",Where);
               sql = sql.Replace("<leftJoinWarehouse>", WarehouseJoin);
               sql = sql.Replace("<Amount>", Amount);
               // The detail alias is the bare class name, e.g. SaleDeliveryDetailDTO, so columns
               // read as SaleDeliveryDetailDTO.Quantity.
               sql = sql.Replace("<detailDTO>",typeof(D).Name);
               // The instance serves only as the argument that ORM.getTableName maps to a table
               // name.
               D d = Activator.CreateInstance<D>();
               sql = sql.Replace("<detailTable>", ORM.getTableName(d));
               H h = Activator.CreateInstance<H>();
               sql = sql.Replace("<headerTable>", ORM.getTableName(h));
               // Every "DTO" is removed from the header type name: SaleDeliveryDTO gives
               // SaleDelivery. That yields the join key SaleDeliveryDetailDTO.idSaleDeliveryDTO
               // and the department alias SaleDelivery_Department.
               sql = sql.Replace("<headerRole>",typeof(H).Name.Replace("DTO",""));
                   
            return sql;
        }
        /// <summary>
        /// The detail column summed into the result; overrides swap the column, but the output
        /// alias stays OrigTaxAmount.
        /// </summary>
        protected virtual string Amount
        {
            get
            {
                return "OrigTaxAmount";
            }
        }

        /// <summary>
        /// Default filter: IsPresent=0 with a positive Quantity. A line with Quantity exactly 0
        /// matches neither this filter nor the negative-quantity one.
        /// </summary>
        protected virtual string Where
        {
            get { return "where <detailDTO>.IsPresent=0 and <detailDTO>.Quantity>0"; }
        }
        
        /// <summary>
        /// By default the warehouse is taken from each detail line.
        /// </summary>
        protected virtual string WarehouseJoin
        {
            get { return "left join aa_warehouse Warehouse on Warehouse.id=<detailDTO>.idWarehouse"; }
        }
    }

    /// <summary>
    /// Rows are selected by the header's voucher type instead of detail flags, and the warehouse
    /// comes from the header. Every detail line of a matching voucher counts, whatever its
    /// IsPresent value or quantity sign.
    /// </summary>
    public class StoreIoQuantityGenerator : CommonQuantityGenerator<PD.SaleDeliveryDTO, PD.SaleDeliveryDetailDTO>
    {
        public override string Generate()
        {
            return base.Generate();
        }

        protected override string Where
        {
            // This filter uses the header alias generated from the generic header type.
            get { return "where <headerRole>.idVoucherType in ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','8D7408AD-00B4-4B5B-A2EB-1E3E19386C0A','21EA9921-40C1-46EB-BF55-2DF64C7CDDFB','9A2C7C5A-A428-4669-AA40-0AA07758241B','5BC94E04-28DF-4B00-B809-198E3943BE16','71778230-49C1-4C8A-8AFB-1C462CDFB3ED')"; }
        }

        protected override string WarehouseJoin
        {
            get { return "left join aa_warehouse Warehouse on Warehouse.id=<headerRole>.idWarehouse"; }
        }
    }

    /// <summary>
    /// An empty Where drops the WHERE clause, so every detail row is summed. The amount comes from
    /// outAmount and the warehouse from the header's idoutwarehouse.
    /// </summary>
    public class TransOutVoucherQuantityGenerator : CommonQuantityGenerator<PD.SaleDeliveryDTO, PD.SaleDeliveryDetailDTO>
    {
        protected override string Where
        {
            get { return ""; }
        }

        protected override string WarehouseJoin
        {
            get { return "left join aa_warehouse Warehouse on Warehouse.id=<headerRole>.idoutwarehouse"; }
        }

        protected override string Amount
        {
            get { return "outAmount"; }
        }
    }

    /// <summary>
    /// Same shape as the outbound variant, but it uses inAmount and the header's idinwarehouse.
    /// </summary>
    public class TransInVoucherQuantityGenerator : CommonQuantityGenerator<PD.SaleDeliveryDTO, PD.SaleDeliveryDetailDTO>
    {
        protected override string Where
        {
            get { return ""; }
        }

        protected override string WarehouseJoin
        {
            get { return "left join aa_warehouse Warehouse on Warehouse.id=<headerRole>.idinwarehouse"; }
        }

        protected override string Amount
        {
            get { return "inAmount"; }
        }
    }

    /// <summary>
    /// Keeps every default, so it sums rows with IsPresent=0 and Quantity&gt;0.
    /// </summary>
    public class BlueNoPresentQuantityGenerator<H,D> : CommonQuantityGenerator<H,D> where H : Ufida.T.EAP.Domains.DTO where D : Ufida.T.EAP.Domains.DTO
    {
    }

    /// <summary>
    /// The mirror of the default filter: rows with IsPresent=0 and Quantity&lt;0.
    /// </summary>
    public class RedNoPresentQuantityGenerator<H, D> : CommonQuantityGenerator<H, D> where H : Ufida.T.EAP.Domains.DTO where D : Ufida.T.EAP.Domains.DTO
    {
        protected override string Where
        {
            get{ return "where <detailDTO>.IsPresent=0 and <detailDTO>.Quantity<0";}
        }
    }

    /// <summary>
    /// Takes IsPresent=1 rows regardless of the quantity sign.
    /// </summary>
    public class PresentQuantityGenerator<H, D> : CommonQuantityGenerator<H, D> where H : Ufida.T.EAP.Domains.DTO where D : Ufida.T.EAP.Domains.DTO
    {
        protected override string Where
        {
            get { return "where <detailDTO>.IsPresent=1"; }
        }
    }
}
