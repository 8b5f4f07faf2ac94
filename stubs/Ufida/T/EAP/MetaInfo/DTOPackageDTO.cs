// Stand-in for the platform's package of entity definitions (Ufida.T.EAP.MetaInfo.DTOPackageDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class DTOPackageDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
