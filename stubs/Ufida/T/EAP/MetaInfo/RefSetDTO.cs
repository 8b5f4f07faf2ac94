// Stand-in for the platform's lookup (reference) definition (Ufida.T.EAP.MetaInfo.RefSetDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class RefSetDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
