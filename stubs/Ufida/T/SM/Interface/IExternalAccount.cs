// Stand-in for the platform's outside-account service (Ufida.T.SM.Interface.IExternalAccount).
using System.Collections.Generic;
using Ufida.T.SM.ExternalAccount.DTO;

namespace Ufida.T.SM.Interface
{
    public interface IExternalAccount
    {
        List<ExternalAccountBindingDTO> GetAccountBindingBySource(string source);
    }
}
