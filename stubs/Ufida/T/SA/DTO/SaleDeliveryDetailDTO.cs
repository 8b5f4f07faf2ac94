// Stand-in for the sales module's delivery line DTO (Ufida.T.SA.DTO.SaleDeliveryDetailDTO).
using System;

namespace Ufida.T.SA.DTO
{
    [Serializable]
    public class SaleDeliveryDetailDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
