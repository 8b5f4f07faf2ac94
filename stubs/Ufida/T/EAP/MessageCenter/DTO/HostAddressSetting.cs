// Stand-in for the message center's host address setting (Ufida.T.EAP.MessageCenter.DTO.HostAddressSetting): whether the site is
// reached by this machine's fixed address, else by the domain name given.
using System;

namespace Ufida.T.EAP.MessageCenter.DTO
{
    [Serializable]
    public class HostAddressSetting
    {
        public bool IsFixIP { get; set; }

        public string DomainName { get; set; }
    }
}
