// Stand-in for the platform's package of entity definitions (Ufida.T.EAP.MetaInfo.DTOPackageDTO).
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
    public class DTOPackageDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Vsproj { get; set; }
        public object IdParent { get; set; }
        public object InID { get; set; }
        public bool IsEndNode { get; set; }
        public string Ns { get; set; }
        public DTOPackageDTO Parent { get; set; }
        public string Title { get; set; }
    }
}
