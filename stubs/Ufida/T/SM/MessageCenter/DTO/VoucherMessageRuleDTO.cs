// Stand-in for the platform's voucher message rule (Ufida.T.SM.MessageCenter.DTO.VoucherMessageRuleDTO): channels, receivers, send
// times and SMS template of the messages sent about a voucher.
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.SM.MessageCenter.DTO
{
    [Serializable]
    public class VoucherMessageRuleDTO : Ufida.T.EAP.Domains.DTO
    {
        public string AssociateReceiver { get; set; }
        public bool SMS { get; set; }
        public bool Mail { get; set; }
        public bool InternalMessage { get; set; }
        public bool Sns { get; set; }
        public SMSTemplateDTO SMSTemplateDTO { get; set; }
        public object SearchPlan { get; set; }
        public string SearchWhere { get; set; }
        public EnumItem MessageType { get; set; }
        public string IdmessageObject { get; set; }
        public string Template { get; set; }
        public EnumItem Category { get; set; }
        public string Iduser { get; set; }
        public EnumItem Priority { get; set; }
        public EnumItem SendTime { get; set; }
        public List<VoucherMessageSendTimeDTO> VoucherMessageSendTimeDTOs { get; set; }
        public IList<MessageReceiversDTO> MessageReceiversDTOs { get; set; } = new List<MessageReceiversDTO>();
    }
}
