// Stand-in for the platform's lookup (reference) definition (Ufida.T.EAP.MetaInfo.RefSetDTO).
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
    public class RefSetDTO : Ufida.T.EAP.Domains.DTO
    {
        public int TFlag { get; set; }
        public string BaseArchiveUrl { get; set; }
        public string CategoryData { get; set; }
        public DTOObjDTO CategoryDataDTO { get; set; }
        public object CategoryDataID { get; set; }
        public string CategoryTree { get; set; }
        public DTOObjDTO CategoryTreeDTO { get; set; }
        public object CategoryTreeID { get; set; }
        public string DataSourceKey { get; set; }
        public string DataSourceName { get; set; }
        public string Datasourcecode { get; set; }
        public byte DisplayType { get; set; }
        public EnumItem DisplayTypeEnum { get; set; }
        public string RelationCodeField { get; set; }
        public string ReturnFieldNames { get; set; }
        public ColumnSetSolutionDTO SolutionDTO { get; set; }
        public object SolutionID { get; set; }
        public string SolutionName { get; set; }
        public string TreeLevelGradeField { get; set; }
        public string TreeLevelIdField { get; set; }
        public string TreeLevelNameField { get; set; }
        public string TreeOneOrderByClause { get; set; }
        public string TreeTitle { get; set; }
    }
}
