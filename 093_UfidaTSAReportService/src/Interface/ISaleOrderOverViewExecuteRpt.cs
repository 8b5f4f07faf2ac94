using System.Data;

namespace Ufida.T.SA.Report.Interface
{
    /// <summary>
    /// 销售订单执行总览: header totals of the report.
    /// </summary>
    public interface ISaleOrderOverViewExecuteRpt
    {
        DataTable FindTotalValue(string reportName, string userId);
    }
}
