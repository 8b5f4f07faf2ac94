// Stand-in for the platform's e-mail settings of the account (Ufida.T.EAP.MessageCenter.DTO.EmailSettings).
using System;

namespace Ufida.T.EAP.MessageCenter.DTO
{
    [Serializable]
    public class EmailSettings
    {
        public int ServiceType { get; set; }
    }
}
