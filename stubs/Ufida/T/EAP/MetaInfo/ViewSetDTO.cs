// Stand-in for the platform's view set (page parameters of a menu) (Ufida.T.EAP.MetaInfo.ViewSetDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class ViewSetDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
