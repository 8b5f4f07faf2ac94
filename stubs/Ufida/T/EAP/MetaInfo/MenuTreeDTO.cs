// Stand-in for the platform's function-rights tree node (Ufida.T.EAP.MetaInfo.MenuTreeDTO).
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
    public class MenuTreeDTO : Ufida.T.EAP.Domains.DTO
    {
        public int TFlag { get; set; }
        public object ParentID { get; set; }
        public string Title { get; set; }
    }
}
