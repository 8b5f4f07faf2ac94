using System.Data;

namespace Ufida.T.SA.Report.Interface
{
    /// <summary>
    /// 进销项税对照表: header totals of the report.
    /// </summary>
    public interface IInOutTaxContrastQueryRpt
    {
        DataTable searchTotalAmont(string BeginDate, string EndDate, string userId, string whereSql);
    }
}
