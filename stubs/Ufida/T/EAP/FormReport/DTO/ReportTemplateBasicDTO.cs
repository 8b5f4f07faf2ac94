// Stand-in for the form-report template header DTO (Ufida.T.EAP.FormReport.DTO.ReportTemplateBasicDTO).
using System;

namespace Ufida.T.EAP.FormReport.DTO
{
    [Serializable]
    public class ReportTemplateBasicDTO : Ufida.T.EAP.Domains.DTO
    {
        public string TemplateID { get; set; }
        public string SubSysId { get; set; }
        public string TemplateName { get; set; }
        public string TypeID { get; set; }
        public TemplateFlagDTO TemplateFlag { get; set; }
        public int InSubSys { get; set; }
        public string CopyFrom { get; set; }
        public DateTime CreateTime { get; set; }
        public string Creator { get; set; }
        public DateTime UpdateDate { get; set; }
        public string Updater { get; set; }
        public string UpdateID { get; set; }
        public string Code { get; set; }
        /// <summary>The menu code the template's rights are kept under (empty: the subsystem's).</summary>
        public string MenuCode { get; set; }
    }
}
