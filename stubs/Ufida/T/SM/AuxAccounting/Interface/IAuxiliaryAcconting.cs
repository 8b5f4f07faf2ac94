// Stand-in for the auxiliary-accounting service interface (Ufida.T.SM.AuxAccounting.Interface.IAuxiliaryAcconting).
using System.Collections.Generic;
using Ufida.T.SM.AuxAccounting.DTO;

namespace Ufida.T.SM.AuxAccounting.Interface
{
    public interface IAuxiliaryAcconting
    {
        IList<AuxiliaryAccountingDTO> GetAuxiliaryAccounts();
    }
}
