// Stand-in for the archives module's batch-update parameters DTO (Ufida.T.AA.DTO.PartnerUpdatesParamsDTO), the type the batch-update form is bound to.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class PartnerUpdatesParamsDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
