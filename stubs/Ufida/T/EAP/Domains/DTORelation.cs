// Stand-in for the platform's runtime relation between two DTOs (Ufida.T.EAP.Domains.DTORelation).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ufida.T.EAP.Domains
{
    [Serializable]
    public class DTORelation : Ufida.T.EAP.Domains.DTO
    {
    }
}
