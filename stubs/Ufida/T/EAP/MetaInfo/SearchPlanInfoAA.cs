// Stand-in for the platform's plan of a query scheme (Ufida.T.EAP.MetaInfo.SearchPlanInfoAA).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class SearchPlanInfoAA : Ufida.T.EAP.Domains.DTO
    {
    }
}
