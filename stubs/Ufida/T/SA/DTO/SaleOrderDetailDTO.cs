// Stand-in for the sales module's DTO Ufida.T.SA.DTO.SaleOrderDetailDTO.
using System;

namespace Ufida.T.SA.DTO
{
    [Serializable]
    public class SaleOrderDetailDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
