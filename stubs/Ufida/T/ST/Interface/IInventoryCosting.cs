// Stand-in for the stock module's cost recalculation service (Ufida.T.ST.Interface.IInventoryCosting).
using System.Data;

namespace Ufida.T.ST.Interface
{
    public interface IInventoryCosting
    {
        /// <summary>The warehouses (all, or those of the comma-separated quoted ids) with whether each is to be recalculated.</summary>
        DataTable GetWarehouse();
        DataTable GetWarehouse(string warehouseIds);
        /// <summary>The production orders' costs the filter selects.</summary>
        DataTable GetProdcutCost(string oql, string where);
        /// <summary>Keeps the chosen warehouses and orders (a comma-separated list) for the next recalculation.</summary>
        void SaveWarehouse(string chosen);
        /// <summary>Checks a recalculation may run: 2 when it may; date is the first date it would recalculate from.</summary>
        int RestartCostingCheck(string whereOql, out string date);
        void RestartCosting(string whereOql);
    }
}
