// Stand-in for the platform's report solution (Ufida.T.EAP.Report.DTO.ReportSolution).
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
    public class ReportSolution : Ufida.T.EAP.Domains.DTO
    {
        public List<CarriedItemInfo> CarriedItemInfos { get; set; } = new List<CarriedItemInfo>();
        public object Ideap_reporttemplate { get; set; }
        /// <summary>The template, by its id Ideap_reporttemplate (a query's ReportTemplate.id).</summary>
        public ReportTemplate ReportTemplate { get; set; }
        public string OriginalReportTitle { get; set; }
        public List<ReportFilterItemDTO> ReportFilterItemDTOs { get; set; } = new List<ReportFilterItemDTO>();
        public string ReportTitle { get; set; }
        public string SearchName { get; set; }
        public List<ReportTableCol> TableCols { get; set; } = new List<ReportTableCol>();
    }
}
