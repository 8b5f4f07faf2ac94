// Stand-in for the platform's property of an entity definition (Ufida.T.EAP.MetaInfo.DTOPropertyDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class DTOPropertyDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
