// Stand-in for the print module's head field of a template (Ufida.T.EAP.Print.DTO.PrintDataFieldDTO).
using System;

namespace Ufida.T.EAP.Print.DTO
{
    [Serializable]
    public class PrintDataFieldDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Title { get; set; }
    }
}
