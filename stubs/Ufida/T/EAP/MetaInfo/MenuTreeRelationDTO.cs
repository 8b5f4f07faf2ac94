// Stand-in for the platform's function-rights tree relation (Ufida.T.EAP.MetaInfo.MenuTreeRelationDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class MenuTreeRelationDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
