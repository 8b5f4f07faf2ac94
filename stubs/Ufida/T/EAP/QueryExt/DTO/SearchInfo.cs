// Stand-in for the platform's runtime query scheme (Ufida.T.EAP.QueryExt.DTO.SearchInfo).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.QueryExt.DTO
{
    [Serializable]
    public class SearchInfo : Ufida.T.EAP.Domains.DTO
    {
        public SearchType SearchType { get; set; }
    }
}
