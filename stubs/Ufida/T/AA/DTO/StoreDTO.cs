// Stand-in for the store DTO of the platform's archives module (Ufida.T.AA.DTO.StoreDTO).
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class StoreDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
