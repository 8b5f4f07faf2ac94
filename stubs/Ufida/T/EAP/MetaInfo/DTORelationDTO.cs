// Stand-in for the platform's relation between two entity definitions (Ufida.T.EAP.MetaInfo.DTORelationDTO).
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
    public class DTORelationDTO : Ufida.T.EAP.Domains.DTO
    {
        public byte Dependency { get; set; }
        public object IdFromDTO { get; set; }
        public object IdFromProperty { get; set; }
        public object IdProperty { get; set; }
        public object IdToDTO { get; set; }
        public object IdToProperty { get; set; }
        public int RelationType { get; set; }
    }
}
