// Stand-in for the supply-chain platform's report helpers (Ufida.T.SCM.Base.SCMHelper): SQL pieces for the report sub-unit and filters.
using Ufida.T.BAP.BusinessApplication.Report;

namespace Ufida.T.SCM.Base
{
    public static class SCMHelper
    {
        /// <summary>The inventory column naming the unit the report shows sub quantities in: the search plan's
        /// "ReportSubUnit" item when given (idUnitByPurchase, idUnitBySale, idUnitByStock, ...), else the default.</summary>
        public static string GetSubUnit(ReportSqlContext sqlContext, string defaultUnit)
        {
            var item = sqlContext == null ? null : sqlContext.SearchPlanItems["ReportSubUnit"];
            return item != null && !string.IsNullOrEmpty(item.BeginValue) ? item.BeginValue : defaultUnit;
        }

        /// <summary>The sub quantity in the report sub-unit: the base quantity over the unit's rate in
        /// ReportSubunitPrice (AA_InventoryUnitPrice), rounded to the precision; the line's own sub quantity when no rate.</summary>
        public static string GetReportSubQuantity(int precision, string baseUnitAlias, string idBaseUnit, string baseQuantity, string subQuantity)
        {
            return "(case when isnull(ReportSubunitPrice.rateofexchange,0)=0 then " + subQuantity + " else round(" + baseQuantity
                + "/ReportSubunitPrice.rateofexchange," + precision + ") end)";
        }

        public static string GetReportSubQuantity(int precision, string baseUnitAlias, string idBaseUnit, string tableAlias, string quantity, string quantity2)
        {
            return GetReportSubQuantity(precision, baseUnitAlias, idBaseUnit, quantity, quantity2);
        }

        /// <summary>The shelf-life conditions of the search plan ("ExpiryDate" range), as " and ...".</summary>
        public static string GetExpiryWhereSql(ReportSqlContext sqlContext)
        {
            var item = sqlContext.SearchPlanItems["ExpiryDate"];
            if (item == null)
                return string.Empty;
            string sql = string.Empty;
            if (!string.IsNullOrEmpty(item.BeginValue))
                sql += " and expiryDate >= '" + item.BeginValue.Replace("'", "''") + "'";
            if (!string.IsNullOrEmpty(item.EndValue))
                sql += " and expiryDate <= '" + item.EndValue.Replace("'", "''") + "'";
            return sql;
        }

        /// <summary>The joins a source-relation subquery needs for GetReportSubQuantity over the lines aliased
        /// detailAlias: their inventory and its unit rate (ReportSubunitPrice) in the report sub-unit.</summary>
        public static string GetSourceRelationBySubUnitJoinSql(ReportSqlContext sqlContext, string defaultUnit, string detailAlias)
        {
            return " left join AA_Inventory ReportSubunitInventory on ReportSubunitInventory.id=" + detailAlias + ".idinventory"
                + " left join AA_InventoryUnitPrice ReportSubunitPrice on ReportSubunitPrice.idinventory=" + detailAlias + ".idinventory"
                + " and ReportSubunitPrice.idunit=ReportSubunitInventory." + GetSubUnit(sqlContext, defaultUnit) + " ";
        }

        /// <summary>The date range of the search plan item itemName over the column, as " and ..."; empty when not set.</summary>
        public static string GetVoucherDate(ReportSqlContext sqlContext, string itemName, string column)
        {
            var item = sqlContext.SearchPlanItems[itemName];
            if (item == null)
                return string.Empty;
            string sql = string.Empty;
            if (!string.IsNullOrEmpty(item.BeginValue))
                sql += " and " + column + " >= '" + item.BeginValue.Replace("'", "''") + "'";
            if (!string.IsNullOrEmpty(item.EndValue))
                sql += " and " + column + " <= '" + item.EndValue.Replace("'", "''") + "'";
            return sql;
        }
    }
}
