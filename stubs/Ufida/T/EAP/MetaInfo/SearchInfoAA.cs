// Stand-in for the platform's query scheme (Ufida.T.EAP.MetaInfo.SearchInfoAA).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class SearchInfoAA : Ufida.T.EAP.Domains.DTO
    {
    }
}
