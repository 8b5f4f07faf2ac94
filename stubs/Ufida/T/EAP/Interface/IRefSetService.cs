// Stand-in for the platform's reference-data service (Ufida.T.EAP.Interface.IRefSetService).
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.EAP.Interface
{
    public interface IRefSetService
    {
        UFTable GetRefSetTableByDataSourceKey(string dataSourceKey, string condition);
        UFTable GetRefGridTable(DataParas paras);
    }
}
