// Stand-in for the platform's item of a view set (Ufida.T.EAP.MetaInfo.ViewSetItemDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class ViewSetItemDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
