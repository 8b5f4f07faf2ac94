// Stand-in for the platform's parameter of a view module (Ufida.T.EAP.MetaInfo.ViewParameterDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class ViewParameterDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
