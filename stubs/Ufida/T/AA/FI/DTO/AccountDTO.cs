// Stand-in for the platform's chart-of-accounts DTO (Ufida.T.AA.FI.DTO.AccountDTO).
using System;

namespace Ufida.T.AA.FI.DTO
{
    [Serializable]
    public class AccountDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool IsEndNode { get; set; }
    }
}
