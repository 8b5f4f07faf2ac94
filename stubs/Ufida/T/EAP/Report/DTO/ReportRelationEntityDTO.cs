// Stand-in for the platform's entity related to a report (Ufida.T.EAP.Report.DTO.ReportRelationEntityDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.Report.DTO
{
    [Serializable]
    public class ReportRelationEntityDTO : Ufida.T.EAP.Domains.DTO
    {
        public string DTOName { get; set; }
        public string EntityName { get; set; }
        public Ufida.T.EAP.Domains.EnumItem EntityType { get; set; }
        public string Ideap_reporttemplate { get; set; }
        public bool IsMainEntity { get; set; }
        public string JoinType { get; set; }
        public string JoinWhere { get; set; }
        public string RelationEntity { get; set; }
        public string ReportName { get; set; }
        public int UnionSection { get; set; }
    }
}
