// Stand-in implementation of the sales module's delivery service (ISaleDeliveryService) over sa_saledelivery and its lines
// (sa_saledelivery_b): the entity services of the persister, the lines' history prices and pages of lines.
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Data;
using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Interface
{
    public class SaleDeliveryService : BusinessEntityBpBase<BusinessEntityTemplate<SaleDeliveryDTO>, SaleDeliveryDTO>, ISaleDeliveryService
    {
        public UFTable[] FindHistoryPrice(string where)
        {
            return SaleInvoiceService.FindHistoryPrice("SaleDelivery", "sa_saledelivery", where);
        }

        public UFTable FindDetailPage(out int totalCount, out int totalPage, string whereSql, int currentPage, int pageSize, string columnFields, string aggregateField)
        {
            return SaleInvoiceService.FindDetailPage("SaleDelivery", "sa_saledelivery", out totalCount, out totalPage, whereSql, currentPage, pageSize, columnFields);
        }
    }
}
