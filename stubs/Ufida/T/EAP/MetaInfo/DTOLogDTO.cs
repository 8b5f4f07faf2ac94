// Stand-in for the platform's log of the designer's table changes (Ufida.T.EAP.MetaInfo.DTOLogDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class DTOLogDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Sqltext { get; set; }
    }
}
