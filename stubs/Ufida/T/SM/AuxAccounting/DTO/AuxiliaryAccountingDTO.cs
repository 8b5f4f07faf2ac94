// Stand-in for the auxiliary-accounting item DTO (Ufida.T.SM.AuxAccounting.DTO.AuxiliaryAccountingDTO): an item (department, person, ...) of Eap_AuxiliaryAccounting.
using System;

namespace Ufida.T.SM.AuxAccounting.DTO
{
    [Serializable]
    public class AuxiliaryAccountingDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Title { get; set; }
        public string DTOName { get; set; }
    }
}
