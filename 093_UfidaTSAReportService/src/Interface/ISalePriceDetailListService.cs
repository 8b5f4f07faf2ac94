using Ufida.T.EAP.Data;

namespace Ufida.T.SA.Report.Interface
{
    /// <summary>
    /// 销售价格明细查询服务: price history lists, and the raw SQL that the report pages send.
    /// </summary>
    public interface ISalePriceDetailListService
    {
        UFTable GetDeliveryDetailTable(object userId, string columnFields, string whereSql, string orderSql);
        UFTable FindPage(out int totalCount, out int totalPage, string whereSql, int currentPage, int pageSize, string columnFields, string orderSql, string aggregateField);
        UFTable GetInventoryUnitPriceTable(object userId, string columnFields, string detailId, string orderSql);
        void executeNonQuery(string sql);
        UFTable findTable(string sql);
        UFDataTable search(string sql);
    }
}
