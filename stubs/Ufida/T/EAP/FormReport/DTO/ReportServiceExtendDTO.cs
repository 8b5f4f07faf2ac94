// Stand-in for the form-report service extension DTO (Ufida.T.EAP.FormReport.DTO.ReportServiceExtendDTO): a script file a subsystem
// registers for a kind of extension.
using System;

namespace Ufida.T.EAP.FormReport.DTO
{
    [Serializable]
    public class ReportServiceExtendDTO : Ufida.T.EAP.Domains.DTO
    {
        public int ExtendType { get; set; }
        public string FileName { get; set; }
    }
}
