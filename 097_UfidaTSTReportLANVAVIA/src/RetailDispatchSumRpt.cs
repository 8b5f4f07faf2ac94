using Ufida.T.LANVAVIA.UA;
using Ufida.T.EAP.WebControls;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Web;

namespace Ufida.T.ST.Report.LANVAVIA
{
    /// <summary>
    /// Summary report that builds no filter context of its own.
    /// </summary>
    public class RetailDispatchSumRpt : SCMReportWithSimpleSearch
    {
        /// <summary>
        ///  处理过滤排除列 过滤的业务参数 查询过滤 数据范围过滤 权限过滤
        /// </summary>
        /// <returns>权限优先（行过滤，字段过滤）报表过滤（本来就是无效的） 
        /// 界面没有版本号 所以在此事件中取不到 配置版本 子任务功能号
        /// </returns>
        public override FilterContext GetFilterContext()
        {
            // Returns null, so this report builds no filter context for rights or data range.
            return null;
        }
    }
}
