// Stand-in for the platform's report template (Ufida.T.EAP.Report.DTO.ReportTemplate).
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
    public class ReportTemplate : Ufida.T.EAP.Domains.DTO
    {
        public System.Collections.Generic.List<ReportField> BundleFields { get; set; } = new System.Collections.Generic.List<ReportField>();
        public byte ReportType { get; set; }
        public string Title { get; set; }
        /// <summary>The menu the report is on, by id and by code; the entity it is made from; the query of a report made from SQL.</summary>
        public object IdMenu { get; set; }
        public string MenuCode { get; set; }
        public string MainEntity { get; set; }
        public string ReportSql { get; set; }
    }
}
