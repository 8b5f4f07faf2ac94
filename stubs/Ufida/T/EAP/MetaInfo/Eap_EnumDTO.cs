// Stand-in for the platform's enumeration definition (Ufida.T.EAP.MetaInfo.Eap_EnumDTO).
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
    public class Eap_EnumDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Title { get; set; }
    }
}
