// Stand-in for the print module's print template (Ufida.T.EAP.Print.DTO.PrintTemplateDTO).
using System;

namespace Ufida.T.EAP.Print.DTO
{
    [Serializable]
    public class PrintTemplateDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Title { get; set; }
        public System.Collections.Generic.IList<PrintDataFieldDTO> PrintDataFields { get; set; } = new System.Collections.Generic.List<PrintDataFieldDTO>();
        public System.Collections.Generic.IList<PrintDataTableDTO> PrintDataTables { get; set; } = new System.Collections.Generic.List<PrintDataTableDTO>();
        public bool IsDefault { get; set; }
        public bool IsBackup { get; set; }
        public bool IsSelect { get; set; }
        public int TemplateType { get; set; }
    }
}
