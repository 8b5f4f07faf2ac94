// Stand-in for the sales module's delivery service (Ufida.T.SA.Interface.ISaleDeliveryService); only the members the parts call.
using Ufida.T.EAP.Data;

namespace Ufida.T.SA.Interface
{
    public interface ISaleDeliveryService : Ufida.T.BAP.Base.IEntityFindService<Ufida.T.SA.DTO.SaleDeliveryDTO>
    {
        UFTable FindDetailPage(out int totalCount, out int totalPage, string whereSql, int currentPage, int pageSize, string columnFields, string aggregateField);
        UFTable[] FindHistoryPrice(string where);
    }
}
