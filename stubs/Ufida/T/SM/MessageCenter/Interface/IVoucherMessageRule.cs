// Stand-in for the platform's voucher message rule service (Ufida.T.SM.MessageCenter.Interface.IVoucherMessageRule).
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.SM.MessageCenter.Interface
{
    public interface IVoucherMessageRule
    {
        void Create(VoucherMessageRuleDTO dto);
        /// <summary>Replaces the rule of the same id.</summary>
        void CreateBeforeDelete(VoucherMessageRuleDTO dto);
        VoucherMessageRuleDTO FindById(string id);
        /// <summary>Sends the rule's messages about a voucher; the parameters are "key:value;..." (VoucherID, SendTimeID, ...).</summary>
        void SendMessage(string ruleId, string parameters);
    }
}
