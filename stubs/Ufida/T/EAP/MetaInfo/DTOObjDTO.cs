// Stand-in for the platform's entity (DTO) definition (Ufida.T.EAP.MetaInfo.DTOObjDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class DTOObjDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
