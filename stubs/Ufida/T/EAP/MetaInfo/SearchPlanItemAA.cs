// Stand-in for the platform's item of a query plan (Ufida.T.EAP.MetaInfo.SearchPlanItemAA).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class SearchPlanItemAA : Ufida.T.EAP.Domains.DTO
    {
    }
}
