// Stand-in for the platform's function right of a menu (Ufida.T.EAP.Privilege.DTO.FunctionAuthDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.Privilege.DTO
{
    [Serializable]
    public class FunctionAuthDTO : Ufida.T.EAP.Domains.DTO
    {
        public EnumItem FunctionAuthType { get; set; }
        public object IdEap_MenuTreeRelation { get; set; }
        public string MenuCode { get; set; }
        public string Title { get; set; }
    }
}
