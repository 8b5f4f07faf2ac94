// Stand-in for the platform's message associations of a voucher type (Ufida.T.SM.MessageCenter.Interface.IMessageAssociateInfo): the
// rows of sm_messageassociateinfo (the DTO persister's), selected by the caller's condition.
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.SM.MessageCenter.Interface
{
    public class MessageAssociateInfoService : IMessageAssociateInfo
    {
        public IList<MessageAssociateInfoDTO> FindList(string whereSql)
        {
            return new NewDTOPersister().Search(new MessageAssociateInfoDTO(), new OqlCommand { WhereOql = whereSql }).Cast<MessageAssociateInfoDTO>().ToList();
        }

        /// <summary>The first association the condition selects, null if none.</summary>
        public MessageAssociateInfoDTO FindDTO(string whereSql)
        {
            return FindList(whereSql).FirstOrDefault();
        }

        public Ufida.T.EAP.Data.UFTable FindTable(string fields, string whereSql)
        {
            return new NewDTOPersister().SearchTable(new MessageAssociateInfoDTO(), new OqlCommand { SelectOql = fields, WhereOql = whereSql });
        }
    }
}
