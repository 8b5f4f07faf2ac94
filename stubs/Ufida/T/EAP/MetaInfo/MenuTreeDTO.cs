// Stand-in for the platform's function-rights tree node (Ufida.T.EAP.MetaInfo.MenuTreeDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class MenuTreeDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
