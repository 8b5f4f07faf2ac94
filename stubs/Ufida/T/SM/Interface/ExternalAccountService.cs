// Stand-in for the platform's outside-account service: no payment account is bound here, so there is no binding of any source.
using System.Collections.Generic;
using Ufida.T.SM.ExternalAccount.DTO;

namespace Ufida.T.SM.Interface
{
    public class ExternalAccountService : IExternalAccount
    {
        public List<ExternalAccountBindingDTO> GetAccountBindingBySource(string source)
        {
            return new List<ExternalAccountBindingDTO>();
        }
    }
}
