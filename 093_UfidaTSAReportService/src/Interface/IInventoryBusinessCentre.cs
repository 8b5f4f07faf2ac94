/*
 * Uses the same paged contract: one page per call, with the total row and page counts returned as
 * out parameters.
 */
using Ufida.T.EAP.Data;

namespace Ufida.T.SA.Report.Interface
{
    /// <summary>
    /// 存货业务中心查询服务
    /// </summary>
    public interface IInventoryBusinessCentre
    {
        UFTable FindPage(out int totalCount, out int totalPage, int currentPage, int pageSize, string searchStyle);
    }
}
