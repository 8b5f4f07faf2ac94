// Stand-in for the platform's send time of a voucher message rule (Ufida.T.SM.MessageCenter.DTO.VoucherMessageSendTimeDTO).
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.SM.MessageCenter.DTO
{
    [Serializable]
    public class VoucherMessageSendTimeDTO : Ufida.T.EAP.Domains.DTO
    {
        public EnumItem SendTime { get; set; }
        public object IdSM_VoucherMessageRule { get; set; }
    }
}
