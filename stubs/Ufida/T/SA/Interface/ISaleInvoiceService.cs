// Stand-in for the sales module's invoice service (Ufida.T.SA.Interface.ISaleInvoiceService); only the members the parts call.
using Ufida.T.EAP.Data;

namespace Ufida.T.SA.Interface
{
    public interface ISaleInvoiceService
    {
        /// <summary>History prices: [0] the vouchers' lines, [1] the price list lines; the argument is the two where clauses joined by '+'.</summary>
        UFTable[] FindHistoryPrice(string where);
        UFTable FindDetailPage(out int totalCount, out int totalPage, string whereSql, int currentPage, int pageSize, string columnFields, string aggregateField);
    }
}
