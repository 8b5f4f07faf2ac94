// Stand-in implementation of the stock module's cost recalculation service (IInventoryCosting) on the stock vouchers (st_rdrecord,
// st_rdrecord_b): the warehouses (aa_warehouse) and production receipts (st_rdrecord with idproductionorder) chosen are kept in
// st_costingchoice; a recalculation prices each dispatch line of the chosen warehouses (all when none is chosen) at the moving
// average cost of its inventory in its warehouse, the lines taken in date order.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Dal;

namespace Ufida.T.ST.Interface
{
    public class InventoryCostingService : IInventoryCosting
    {
        public DataTable GetWarehouse()
        {
            return GetWarehouse("");
        }

        /// <summary>The warehouses (those of the quoted, comma-separated ids when given): warehouseID, warehouseCode, warehouseName and
        /// isNeedAudit_b ("true" for one chosen).</summary>
        public DataTable GetWarehouse(string warehouseIds)
        {
            DBSession session = DBSessionFactory.getDBSession();
            string[] ids = (warehouseIds ?? "").Split(',').Select(id => id.Trim().Trim('\'')).Where(id => id != "").ToArray();
            for (int i = 0; i < ids.Length; i++)
                session.addParamenter("w" + i, ids[i]);
            return session.findDataTable("select w.id as \"warehouseID\", w.code as \"warehouseCode\", w.name as \"warehouseName\", case when exists (select 1 from st_costingchoice c"
                + " where c.id = w.id) then 'true' else 'false' end as \"isNeedAudit_b\" from aa_warehouse w" + (ids.Length == 0 ? "" : " where w.id in ("
                + string.Join(", ", ids.Select((id, i) => "@w" + i)) + ")") + " order by w.code");
        }

        /// <summary>The production receipts that meet the condition (on the receipt as dto), with the fields asked: voucherid, code,
        /// voucherdate and isNeedAudit_b ("true" for one chosen).</summary>
        public DataTable GetProdcutCost(string oql, string where)
        {
            return DBSessionFactory.getDBSession().findDataTable("select dto.id as voucherid, dto.code, dto.voucherdate, case when exists (select 1 from st_costingchoice c where c.id = dto.id)"
                + " then 'true' else 'false' end as \"isNeedAudit_b\"" + (string.IsNullOrWhiteSpace(oql) ? "" : ", " + oql) + " from st_rdrecord dto where dto.idproductionorder is not null"
                + (string.IsNullOrWhiteSpace(where) ? "" : " and (" + where + ")") + " order by dto.voucherdate, dto.code");
        }

        /// <summary>Keeps the choice: pairs of a position and an id (warehouses from 1, production receipts from 1001).</summary>
        public void SaveWarehouse(string chosen)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.executeNonQuery("delete from st_costingchoice");
            string[] parts = (chosen ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i + 1 < parts.Length; i += 2)
            {
                session.addParamenter("position", int.Parse(parts[i]));
                session.addParamenter("id", parts[i + 1]);
                session.executeNonQuery("insert into st_costingchoice (position, id) values (@position, @id)");
            }
        }

        /// <summary>2 when the chosen warehouses have stock lines to recalculate (1 when not); date is the first of their dates.</summary>
        public int RestartCostingCheck(string whereOql, out string date)
        {
            DataTable lines = Lines();
            date = lines.Rows.Count == 0 ? "" : Convert.ToDateTime(lines.Rows[0]["voucherdate"]).ToString("yyyy-MM-dd");
            return lines.Rows.Count == 0 ? 1 : 2;
        }

        /// <summary>The stock lines of the chosen warehouses (all when none is chosen), in date order.</summary>
        private static DataTable Lines()
        {
            return DBSessionFactory.getDBSession().findDataTable("select b.id, coalesce(b.idwarehouse, r.idwarehouse) as warehouse, b.idinventory, r.rddirectionflag, r.voucherdate,"
                + " coalesce(b.basequantity, 0) as quantity, coalesce(b.amount, 0) as amount from st_rdrecord_b b join st_rdrecord r on r.id = b.idrdrecorddto"
                + " where not exists (select 1 from st_costingchoice where position < 1001) or coalesce(b.idwarehouse, r.idwarehouse) in (select id from st_costingchoice where position < 1001)"
                + " order by r.voucherdate, r.code, b.id");
        }

        public void RestartCosting(string whereOql)
        {
            var stock = new Dictionary<string, decimal[]>();
            DBSession session = DBSessionFactory.getDBSession();
            session.beginTransaction();
            try
            {
                foreach (DataRow line in Lines().Rows)
                {
                    string key = line["warehouse"] + "|" + line["idinventory"];
                    decimal[] held;
                    if (!stock.TryGetValue(key, out held))
                        stock[key] = held = new decimal[2];
                    decimal quantity = (decimal)line["quantity"], amount = (decimal)line["amount"];
                    if (Convert.ToInt32(line["rddirectionflag"] == DBNull.Value ? 0 : line["rddirectionflag"]) != 1)
                    {
                        decimal price = held[0] > 0 ? held[1] / held[0] : 0;
                        amount = decimal.Round(price * quantity, 2);
                        session.addParamenter("price", price);
                        session.addParamenter("amount", amount);
                        session.addParamenter("id", line["id"]);
                        session.executeNonQuery("update st_rdrecord_b set price = @price, amount = @amount where id = @id");
                        quantity = -quantity;
                        amount = -amount;
                    }
                    held[0] += quantity;
                    held[1] += amount;
                }
                session.commit();
            }
            catch
            {
                session.rollback();
                throw;
            }
        }
    }
}
