// Stand-in for the platform's function-rights tree relation (Ufida.T.EAP.MetaInfo.MenuTreeRelationDTO).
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
    public class MenuTreeRelationDTO : Ufida.T.EAP.Domains.DTO
    {
        public int TFlag { get; set; }
        public string Eap_MenuTree { get; set; }
        public List<FieldAuthDTO> FieldAuthDTOs { get; set; } = new List<FieldAuthDTO>();
        public List<FunctionAuthDTO> FunctionAuthDTOs { get; set; } = new List<FunctionAuthDTO>();
        public object IdEap_MenuTree { get; set; }
        public string MenuCode { get; set; }
        public object TreeID { get; set; }
    }
}
