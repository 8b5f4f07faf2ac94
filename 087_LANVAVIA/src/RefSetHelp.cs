/*
 * Looks up reference-set tables: GetRefSetTable passes a data-source key to the shared
 * IRefSetService, with null as the second argument, and returns its UFTable.
 */
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.RefSet.DTO;
using Ufida.T.EAP.RefSet.Interface;

/// <summary>
/// 参照数据帮助类
/// </summary>
public class RefSetHelp
{
    #region 添加对象构造

    /// <summary>
    /// Both services are resolved once, when the type first initializes, and are shared by every
    /// caller.
    /// </summary>
    private static IColumnSetService columnSetService = (IColumnSetService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IColumnSetService));
    private static IRefSetService refSetService = (IRefSetService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IRefSetService));
    #endregion

    /// <summary>
    /// 根据参照数据源键获取参照表
    /// </summary>
    /// <param name="strRefDataSourceKey">参照数据源键</param>
    /// <returns></returns>
    public static UFTable GetRefSetTable(string strRefDataSourceKey)
    {
        return refSetService.GetRefSetTableByDataSourceKey(strRefDataSourceKey, null);
    }
}
