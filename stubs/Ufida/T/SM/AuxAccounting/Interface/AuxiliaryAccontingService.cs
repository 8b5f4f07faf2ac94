// Stand-in for the platform's auxiliary-accounting service (implements Ufida.T.SM.AuxAccounting.Interface.IAuxiliaryAcconting): the items of Eap_AuxiliaryAccounting.
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.AuxAccounting.DTO;

namespace Ufida.T.SM.AuxAccounting.Interface
{
    public class AuxiliaryAccontingService : IAuxiliaryAcconting
    {
        public IList<AuxiliaryAccountingDTO> GetAuxiliaryAccounts()
        {
            return new NewDTOPersister().Search(new AuxiliaryAccountingDTO(), new OqlCommand()).Cast<AuxiliaryAccountingDTO>().ToList();
        }
    }
}
