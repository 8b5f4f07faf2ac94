// Stand-in for the platform's voucher message rule service (implements Ufida.T.SM.MessageCenter.Interface.IVoucherMessageRule): rules
// are kept in the program's memory; sending writes an internal message (eap_messagebox) for each receiving user of a rule with
// internal messages on. SMS, e-mail and cloud channels have no sender here.
using System;
using System.Collections.Concurrent;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.SM.MessageCenter.Interface
{
    public class VoucherMessageRuleService : IVoucherMessageRule
    {
        private static readonly ConcurrentDictionary<string, VoucherMessageRuleDTO> rules = new ConcurrentDictionary<string, VoucherMessageRuleDTO>(StringComparer.OrdinalIgnoreCase);

        public void Create(VoucherMessageRuleDTO dto)
        {
            if (!rules.TryAdd(dto.ID.ToString(), dto))
                throw new BusinessException("SM_MC_RuleExists");
        }

        public void CreateBeforeDelete(VoucherMessageRuleDTO dto)
        {
            rules[dto.ID.ToString()] = dto;
        }

        public VoucherMessageRuleDTO FindById(string id)
        {
            VoucherMessageRuleDTO dto;
            return id != null && rules.TryGetValue(id, out dto) ? dto : null;
        }

        public void SendMessage(string ruleId, string parameters)
        {
            VoucherMessageRuleDTO rule = FindById(ruleId);
            if (rule == null)
                throw new BusinessException("SM_MC_RuleNotFound");
            if (!rule.InternalMessage || rule.MessageReceiversDTOs == null)
                return;
            foreach (MessageReceiversDTO receiver in rule.MessageReceiversDTOs)
            {
                if (receiver.IduserDTO == null)
                    continue;
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("id", Guid.NewGuid().ToString());
                session.addParamenter("userid", receiver.IduserDTO.ToString());
                session.addParamenter("title", rule.Name + " " + parameters);
                session.executeNonQuery("insert into eap_messagebox (id, userid, isunread, direction, title) values (@id, @userid, 1, 0, @title)");
            }
        }
    }
}
