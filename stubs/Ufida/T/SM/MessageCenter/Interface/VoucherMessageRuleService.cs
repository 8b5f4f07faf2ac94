// Stand-in for the platform's voucher message rule service (implements Ufida.T.SM.MessageCenter.Interface.IVoucherMessageRule): a rule
// is a row of sm_vouchermessagerule with its send times (sm_vouchermessagesendtime), its other receivers (sm_messagereceivers) and
// its message template (sm_smstemplate), by the DTO persister; sending writes an internal message (eap_messagebox) for each receiving
// user of a rule with internal messages on. SMS, e-mail and cloud channels have no sender here.
using System;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.SM.MessageCenter.Interface
{
    public class VoucherMessageRuleService : IVoucherMessageRule
    {
        public void Create(VoucherMessageRuleDTO dto)
        {
            if (FindById(dto.ID.ToString()) != null)
                throw new BusinessException("SM_MC_RuleExists");
            Write(dto);
        }

        public void CreateBeforeDelete(VoucherMessageRuleDTO dto)
        {
            foreach (string table in new[] { "sm_vouchermessagesendtime where idsm_vouchermessagerule", "sm_messagereceivers where idmessagerule", "sm_vouchermessagerule where id" })
            {
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("id", dto.ID.ToString());
                session.executeNonQuery("delete from " + table + " = @id");
            }
            Write(dto);
        }

        public VoucherMessageRuleDTO FindById(string id)
        {
            return id == null ? null : (VoucherMessageRuleDTO)new NewDTOPersister().SearchByID(new VoucherMessageRuleDTO(), id);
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

        /// <summary>Inserts the rule with its send times and receivers, and its template in place of one of the same id.</summary>
        private static void Write(VoucherMessageRuleDTO dto)
        {
            dto.Status = DTOStatus.New;
            foreach (Ufida.T.EAP.Domains.DTO part in (dto.VoucherMessageSendTimeDTOs ?? new System.Collections.Generic.List<VoucherMessageSendTimeDTO>()).Cast<Ufida.T.EAP.Domains.DTO>().Concat(dto.MessageReceiversDTOs))
                part.Status = DTOStatus.New;
            new NewDTOPersister().SaveMultilayer(dto);
            if (dto.SMSTemplateDTO == null)
                return;
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", dto.SMSTemplateDTO.ID.ToString());
            session.executeNonQuery("delete from sm_smstemplate where id = @id");
            dto.SMSTemplateDTO.Status = DTOStatus.New;
            new NewDTOPersister().SaveDto(dto.SMSTemplateDTO);
            session = DBSessionFactory.getDBSession();
            session.addParamenter("template", dto.SMSTemplateDTO.ID.ToString());
            session.addParamenter("id", dto.ID.ToString());
            session.executeNonQuery("update sm_vouchermessagerule set idsmstemplatedto = @template where id = @id");
        }
    }
}
