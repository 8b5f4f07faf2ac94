// Stand-in for the platform's view module (Ufida.T.EAP.MetaInfo.ViewModuleDTO).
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
    public class ViewModuleDTO : Ufida.T.EAP.Domains.DTO
    {
        public int TFlag { get; set; }
        public List<ViewParameterDTO> ViewParameterDTOs { get; set; } = new List<ViewParameterDTO>();
    }
}
