// Stand-in for the platform's SMS settings of the account (Ufida.T.EAP.MessageCenter.DTO.SMSettings): the kind of SMS service set up.
using System;

namespace Ufida.T.EAP.MessageCenter.DTO
{
    [Serializable]
    public class SMSettings
    {
        public int ServiceType { get; set; }
    }
}
