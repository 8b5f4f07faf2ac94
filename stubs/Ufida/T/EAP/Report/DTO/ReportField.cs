// Stand-in for the platform's field of a report template (Ufida.T.EAP.Report.DTO.ReportField): its select expression, alias and
// whether it shows as a column or groups the report.
using System;

namespace Ufida.T.EAP.Report.DTO
{
    [Serializable]
    public class ReportField : Ufida.T.EAP.Domains.DTO
    {
        public object Ideap_reporttemplate { get; set; }
        public string Title { get; set; }
        public string SelectFieldName { get; set; }
        public string AliasName { get; set; }
        public bool IsColumn { get; set; }
        public bool IsBundleField { get; set; }
        public bool StaticGroup { get; set; }
        public string Dtoprop { get; set; }
        public string Refdtoprop { get; set; }
    }
}
