// Stand-in for the platform's context of the designer's report wizard (Ufida.T.EAP.MetaInfo.ReportParamContext).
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
    public class ReportParamContext : ParamContext
    {
        public bool IsRptChart { get; set; }
        public bool IsRptFilter { get; set; }
        public bool IsRptGroup { get; set; }
        public bool IsRptHorizon { get; set; }
        public string ReportCopyFrom { get; set; }
        public string ReportName { get; set; }
        public string ReportSql { get; set; }
        public EnumItem ReportType { get; set; }
        public EnumItem RptCopyFromType { get; set; }
    }
}
