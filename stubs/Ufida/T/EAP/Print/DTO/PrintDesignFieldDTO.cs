// Stand-in for the platform's print design field (Ufida.T.EAP.Print.DTO.PrintDesignFieldDTO): a field of another voucher that a
// print template can show.
using System;

namespace Ufida.T.EAP.Print.DTO
{
    [Serializable]
    public class PrintDesignFieldDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool Visible { get; set; }
        public string DetailName { get; set; }
        public bool IsDetailField { get; set; }
        public string SourceFieldAttr { get; set; }
        public string SourceFieldName { get; set; }
        public string SourceFieldTtitle { get; set; }
    }
}
