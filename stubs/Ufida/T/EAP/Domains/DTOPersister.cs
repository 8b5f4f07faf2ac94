// Stand-in for the platform's deep-search persister (Ufida.T.EAP.Domains.DTOPersister): turns an OQL select list and
// condition over a DTO and its roles (the header, the inventory, ...) into SQL, joining the roles the text names.
// The tables and roles are those of the DTOs the parts search this way (the platform's object-relational metadata).
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Domains
{
    public static class DTOPersister
    {
        private static readonly Dictionary<string, string> tables = new Dictionary<string, string>
        {
            { "SaleOrderDetailDTO", "SA_SaleOrder_b" }, { "SaleDeliveryDetailDTO", "SA_SaleDelivery_b" },
            { "SaleInvoiceDetailDTO", "SA_SaleInvoice_b" }, { "InventoryPriceDTO", "AA_InventoryPrice" }
        };

        /// <summary>DTO -> role -> the join that brings the role in (in this order).</summary>
        private static readonly Dictionary<string, KeyValuePair<string, string>[]> roles = new Dictionary<string, KeyValuePair<string, string>[]>
        {
            { "SaleOrderDetailDTO", new[] { Role("SaleOrder", "SA_SaleOrder", "SaleOrder.id=SaleOrderDetailDTO.idSaleOrderDTO"), Role("Inventory", "AA_Inventory", "Inventory.id=SaleOrderDetailDTO.idinventory") } },
            { "SaleDeliveryDetailDTO", new[] { Role("SaleDelivery", "SA_SaleDelivery", "SaleDelivery.id=SaleDeliveryDetailDTO.idSaleDeliveryDTO"), Role("Inventory", "AA_Inventory", "Inventory.id=SaleDeliveryDetailDTO.idinventory") } },
            { "SaleInvoiceDetailDTO", new[] { Role("SaleInvoice", "SA_SaleInvoice", "SaleInvoice.id=SaleInvoiceDetailDTO.idSaleInvoiceDTO"), Role("Inventory", "AA_Inventory", "Inventory.id=SaleInvoiceDetailDTO.idinventory") } },
            { "InventoryPriceDTO", new[] { Role("Inventory", "AA_Inventory", "Inventory.id=InventoryPriceDTO.idinventory") } }
        };

        private static KeyValuePair<string, string> Role(string alias, string table, string on)
        {
            return new KeyValuePair<string, string>(alias, " left join " + table + " " + alias + " on " + on);
        }

        /// <summary>select: "select " + the fields; from: " from " + the DTO's table and the roles the text names; where: " where " + the condition.</summary>
        public static void GetDeepSearchSql(DTO dto, string selectFields, string whereOql, ref string selectClause, ref string fromClause, ref string whereClause)
        {
            selectClause = "select " + selectFields;
            fromClause = From(dto, selectFields + " " + whereOql);
            whereClause = string.IsNullOrEmpty(whereOql) ? string.Empty : " where " + whereOql;
        }

        /// <summary>The rows of the columns over the DTO where the condition (which may end in an order by) holds.</summary>
        public static UFTable DeepSearchTable(DTO dto, string columnFields, string whereOql)
        {
            string sql = "select " + columnFields + From(dto, columnFields + " " + whereOql) + (string.IsNullOrEmpty(whereOql) ? string.Empty : " where " + whereOql);
            return new UFTable(DBSessionFactory.getDBSession().findDataTable(sql));
        }

        internal static string From(DTO dto, string text)
        {
            string name = dto.GetType().Name;
            string sql = " from " + tables[name] + " " + name;
            KeyValuePair<string, string>[] joins;
            if (roles.TryGetValue(name, out joins))
                foreach (KeyValuePair<string, string> role in joins)
                    if (Regex.IsMatch(text, @"(^|[^\w.])\[?" + role.Key + @"\]?\.", RegexOptions.IgnoreCase))
                        sql += role.Value;
            return sql;
        }
    }
}
