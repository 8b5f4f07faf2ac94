// Stand-in for the platform's reference-data service (Ufida.T.EAP.Interface.IRefSetService).
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.EAP.Interface
{
    public interface IRefSetService
    {
        UFTable GetRefSetTableByDataSourceKey(string dataSourceKey, string condition);
        UFTable GetRefGridTable(DataParas paras);
        UFTable GetRefSetTableByDataSourceKey(string dataSourceKey);
        UFTable GetRefSelectTreeTable(string dataSourceKey, string refText, string where, bool onlyEndNode);
        System.Data.DataSet GetRefSelectTreeDataSet(string dataSourceKey, string refText, string where, bool onlyEndNode);
        UFTable GetRefSelectListTreeTable(string dataSourceKey, string categoryTree, out string rootName, string where, string parentId);
        System.Data.DataSet GetRefSelectListTreeDataSet(string dataSourceKey, string categoryData, string categoryTree, out string rootName, string parentId, string where);
        UFTable GetDataFromCustomQueryClause(string sqlClause, string fields, string where, string search, int page, int pageSize, bool loadAll, string dbAccount);
        string GetXmlDataFromCustomQueryClause(string sqlClause, string fields, string where, string search, int page, int pageSize, bool loadAll, string dbAccount);
        string GetXMlRefData(DataParas paras);
    }
}
