// Stand-in for the platform's control settings of a query item (Ufida.T.EAP.MetaInfo.SearchItemCtrlInfoAA).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class SearchItemCtrlInfoAA : Ufida.T.EAP.Domains.DTO
    {
    }
}
