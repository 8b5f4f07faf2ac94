// Stand-in for the print module's detail column of a template (Ufida.T.EAP.Print.DTO.PrintDataColumnDTO).
using System;

namespace Ufida.T.EAP.Print.DTO
{
    [Serializable]
    public class PrintDataColumnDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Title { get; set; }
    }
}
