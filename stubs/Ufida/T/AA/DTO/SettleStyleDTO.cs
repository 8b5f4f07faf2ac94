// Stand-in for the settle style DTO of the platform's archives module (Ufida.T.AA.DTO.SettleStyleDTO).
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class SettleStyleDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
