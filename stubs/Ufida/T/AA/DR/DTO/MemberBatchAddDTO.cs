// Stand-in for the batch member creation DTO of the platform's retail archives (Ufida.T.AA.DR.DTO.MemberBatchAddDTO).
using System;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class MemberBatchAddDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
