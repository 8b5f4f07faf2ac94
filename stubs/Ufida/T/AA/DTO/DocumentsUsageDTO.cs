// Stand-in for the DocumentsUsage archive DTO of the platform's archives module (Ufida.T.AA.DTO.DocumentsUsageDTO): code, name and id of a row.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class DocumentsUsageDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
