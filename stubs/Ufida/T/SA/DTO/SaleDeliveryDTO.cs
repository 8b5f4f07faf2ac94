// Stand-in for the sales module's delivery DTO (Ufida.T.SA.DTO.SaleDeliveryDTO).
using System;

namespace Ufida.T.SA.DTO
{
    [Serializable]
    public class SaleDeliveryDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
