// Stand-in for the platform's binding of an outside (payment) account (Ufida.T.SM.ExternalAccount.DTO.ExternalAccountBindingDTO).
using System;

namespace Ufida.T.SM.ExternalAccount.DTO
{
    [Serializable]
    public class ExternalAccountBindingDTO
    {
        public string Account { get; set; }
        public string Password { get; set; }
    }
}
