// Stand-in for the platform's entity entry of the designer (Ufida.T.EAP.MetaInfo.EntityDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class EntityDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
