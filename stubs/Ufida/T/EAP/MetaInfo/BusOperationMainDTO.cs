// Stand-in for the platform's toolbar of a menu and view type (Ufida.T.EAP.MetaInfo.BusOperationMainDTO).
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
    public class BusOperationMainDTO : Ufida.T.EAP.Domains.DTO
    {
        public int TFlag { get; set; }
        public List<BusOperationDTO> BusOperationDTOs { get; set; } = new List<BusOperationDTO>();
        public object IdMenu { get; set; }
        public MenuInfoDTO Menu { get; set; }
        public EnumItem ViewType { get; set; }
    }
}
