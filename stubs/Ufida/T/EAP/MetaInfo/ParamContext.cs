// Stand-in for the platform's context of the designer's function wizard (Ufida.T.EAP.MetaInfo.ParamContext).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class ParamContext : Ufida.T.EAP.Domains.DTO
    {
    }
}
