// Stand-in for the platform's item of a query scheme (Ufida.T.EAP.MetaInfo.SearchItemAA).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class SearchItemAA : Ufida.T.EAP.Domains.DTO
    {
    }
}
