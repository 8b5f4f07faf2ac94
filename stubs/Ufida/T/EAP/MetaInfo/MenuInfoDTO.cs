// Stand-in for the platform's menu entry (Ufida.T.EAP.MetaInfo.MenuInfoDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class MenuInfoDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
