// Stand-in for the platform's toolbar operation (Ufida.T.EAP.MetaInfo.BusOperationDTO).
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
    public class BusOperationDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idbusoperationmain { get; set; }
        public object ParentID { get; set; }
        public string ShortCut { get; set; }
        public string SourceKey { get; set; }
        public List<ToolbarButtonEventDTO> ToolbarButtonEventDTOs { get; set; } = new List<ToolbarButtonEventDTO>();
        public int ViewType { get; set; }
    }
}
