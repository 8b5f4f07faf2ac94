/*
 * Returns SQL text that selects a field's child marketing organs, given a condition and a search
 * plan.
 */
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.SA.Report.Interface
{
    /// <summary>
    /// 销售订单跟踪工具服务
    /// </summary>
    public interface ISaleOrderTraceToolService
    {
        string GetChildMarketingOrganSql(string fieldName, string where, SearchPlanInfo searchPlanInfo);
    }
}
