// Stand-in for the platform's context of report generation from a DTO (Ufida.T.EAP.Report.DTO.GenerateReportDataByDTONameContext).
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
    public class GenerateReportDataByDTONameContext
    {
        public string DtoName { get; set; }
        public Dictionary<string, string> DynamicPropertys { get; set; }
        public string MenuCode { get; set; }
        public string ModuleCode { get; set; }
        public string ReportTitle { get; set; }
        public int ReportType { get; set; }
        public string VoucherName { get; set; }
    }
}
