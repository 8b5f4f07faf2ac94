// Stand-in for the platform's view set (page parameters of a menu) (Ufida.T.EAP.MetaInfo.ViewSetDTO).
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
    public class ViewSetDTO : Ufida.T.EAP.Domains.DTO
    {
        public MenuInfoDTO Menu { get; set; }
        public int TFlag { get; set; }
        public object IDDTOPackage { get; set; }
        public object IDMenu { get; set; }
        public string IDViewModule { get; set; }
        public EnumItem SubsystemCode { get; set; }
        public string Title { get; set; }
        public string ViewController { get; set; }
        public List<ViewSetItemDTO> ViewSetItemDTOs { get; set; } = new List<ViewSetItemDTO>();
        public string ViewURL { get; set; }
    }
}
