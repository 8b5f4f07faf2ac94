// Stand-in for the round-store (stores served together) DTO of the platform's retail archives (Ufida.T.AA.DR.DTO.RoundStoreDTO).
using System;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class RoundStoreDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
