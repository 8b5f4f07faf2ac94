/*
 * Returns one page of results plus the overall row and page counts through out parameters.
 */
using Ufida.T.EAP.Data;

namespace Ufida.T.SA.Report.Interface
{
    /// <summary>
    /// 客户业务中心查询服务
    /// </summary>
    public interface ICustomerBusinessCentreService
    {
        UFTable FindPage(out int totalCount, out int totalPage, int currentPage, int pageSize, string searchStyle);
    }
}
