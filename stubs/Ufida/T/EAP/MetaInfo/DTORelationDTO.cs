// Stand-in for the platform's relation between two entity definitions (Ufida.T.EAP.MetaInfo.DTORelationDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class DTORelationDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
