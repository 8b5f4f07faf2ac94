// Stand-in for the print module's template directory (Ufida.T.EAP.Print.DTO.PrintDirDTO): a voucher's directory of print templates.
using System;

namespace Ufida.T.EAP.Print.DTO
{
    [Serializable]
    public class PrintDirDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Title { get; set; }
        public System.Collections.Generic.IList<PrintTemplateDTO> PrintTemplates { get; set; } = new System.Collections.Generic.List<PrintTemplateDTO>();
    }
}
