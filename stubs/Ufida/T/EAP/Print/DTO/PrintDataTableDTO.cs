// Stand-in for the print module's detail table of a template (Ufida.T.EAP.Print.DTO.PrintDataTableDTO).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Print.DTO
{
    [Serializable]
    public class PrintDataTableDTO : Ufida.T.EAP.Domains.DTO
    {
        public IList<PrintDataColumnDTO> PrintDataColumns { get; set; } = new List<PrintDataColumnDTO>();
    }
}
