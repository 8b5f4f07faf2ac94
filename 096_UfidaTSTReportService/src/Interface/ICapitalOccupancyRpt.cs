using System.Data;

namespace Ufida.T.ST.Report.Interface
{
    /// <summary>
    /// 资金占用分析表：图表取数（the chart page asks the service for the rows of the user's last query）
    /// </summary>
    public interface ICapitalOccupancyRpt
    {
        DataTable GetOccupayData();
    }
}
