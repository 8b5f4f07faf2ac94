// Stand-in for the platform's log of the designer's table changes (Ufida.T.EAP.MetaInfo.DTOLogDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class DTOLogDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
