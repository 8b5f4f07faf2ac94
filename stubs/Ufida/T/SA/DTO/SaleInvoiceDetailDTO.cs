// Stand-in for the sales module's DTO Ufida.T.SA.DTO.SaleInvoiceDetailDTO.
using System;

namespace Ufida.T.SA.DTO
{
    [Serializable]
    public class SaleInvoiceDetailDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
