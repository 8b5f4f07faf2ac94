// Stand-in implementation of the sales module's invoice service (ISaleInvoiceService) over sa_saleinvoice and its lines
// (sa_saleinvoice_b), and what it shares with the delivery service: a voucher's lines are its table under the entity's name
// (SaleInvoice) joined to the lines' table under the entity's name + "DetailDTO", queried through the data stand-in's OqlQuery.
using System;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.SA.Interface
{
    public class SaleInvoiceService : ISaleInvoiceService
    {
        public UFTable[] FindHistoryPrice(string where)
        {
            return FindHistoryPrice("SaleInvoice", "sa_saleinvoice", where);
        }

        public UFTable FindDetailPage(out int totalCount, out int totalPage, string whereSql, int currentPage, int pageSize, string columnFields, string aggregateField)
        {
            return FindDetailPage("SaleInvoice", "sa_saleinvoice", out totalCount, out totalPage, whereSql, currentPage, pageSize, columnFields);
        }

        private static string Lines(string entity, string table)
        {
            return table + " " + entity + " join " + table + "_b " + entity + "DetailDTO on " + entity + "DetailDTO.id" + table.Substring(3) + "dto = " + entity + ".id";
        }

        /// <summary>[0] the vouchers' lines that meet the first condition, newest first, every column of both named Entity_column and
        /// EntityDetailDTO_column; [1] the inventory price list (aa_inventoryprice) rows that meet the second, as InventoryPriceDTO_column.
        /// The conditions are joined by '+'.</summary>
        internal static UFTable[] FindHistoryPrice(string entity, string table, string where)
        {
            string[] conditions = where.Split('+');
            DBSession session = DBSessionFactory.getDBSession();
            DataTable lines = Named(session.findDataTable("select " + entity + ".*, " + entity + "DetailDTO.* from " + Lines(entity, table) + " where " + conditions[0]
                + " order by " + entity + ".voucherdate desc, " + entity + ".code desc"), entity, session.findDataTable("select * from " + table + " where 1 = 0").Columns.Count,
                session.findDataTable("select * from " + table + "_b where 1 = 0"));
            DataTable prices = Named(session.findDataTable("select * from aa_inventoryprice InventoryPriceDTO where " + conditions[1]), "InventoryPriceDTO", int.MaxValue, null);
            return new[] { new UFTable(lines), new UFTable(prices) };
        }

        /// <summary>The columns renamed: the first ones after the entity, the rest after the lines' table.</summary>
        private static DataTable Named(DataTable rows, string entity, int head, DataTable lines)
        {
            for (int i = 0; i < rows.Columns.Count; i++)
                rows.Columns[i].ColumnName = i < head ? entity + "_" + rows.Columns[i].ColumnName : entity + "DetailDTO_" + lines.Columns[i - head].ColumnName;
            return rows;
        }

        /// <summary>A page of the lines (the fields named) that meet the condition, which may end in an order by.</summary>
        internal static UFTable FindDetailPage(string entity, string table, out int totalCount, out int totalPage, string whereSql, int currentPage, int pageSize, string columnFields)
        {
            DataTable rows = OqlQuery.Find(Lines(entity, table), columnFields, whereSql, "");
            totalCount = rows.Rows.Count;
            totalPage = pageSize <= 0 ? 1 : (totalCount + pageSize - 1) / pageSize;
            DataTable page = rows.Clone();
            for (int i = Math.Max(0, (currentPage - 1) * pageSize); i < totalCount && (pageSize <= 0 || i < currentPage * pageSize); i++)
                page.ImportRow(rows.Rows[i]);
            return new UFTable(page);
        }
    }
}
