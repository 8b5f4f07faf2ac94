namespace Ufida.T.ST.BusinessService.Common
{
    /// <summary>
    /// 报表日期格式化：库存业务公共命名空间下的同一个帮助类
    /// </summary>
    public class ReportDateHelper : global::ReportDateHelper
    {
    }
}
