using System;
using System.Collections.Generic;
using System.Data;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 视图数据查询接口
    /// </summary>
    public interface IViewQuery
    {
        /// <summary>
        /// 切换为视图数据查询
        /// </summary>
        /// <param name="queryParameters">要查询数据的参数</param>
        DataTable Query(Dictionary<string, Object> queryParameters);
    }
}
