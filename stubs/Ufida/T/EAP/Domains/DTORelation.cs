// Stand-in for the platform's runtime relation between two DTOs (Ufida.T.EAP.Domains.DTORelation).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.Domains
{
    [Serializable]
    public class DTORelation : Ufida.T.EAP.Domains.DTO
    {
        public bool Dependency { get; set; }
        public string Id { get; set; }
        public string IdFromDto { get; set; }
        public string IdFromProperty { get; set; }
        public string IdProperty { get; set; }
        public string IdToDto { get; set; }
        public string IdToProperty { get; set; }
        public RelationType RelationType { get; set; }
    }
}
