// Stand-in for the platform's message template service (Ufida.T.SM.MessageCenter.Interface.ISMSTemplate): the templates are rows of
// sm_smstemplate (the DTO persister's), one a message object; the fields development set up for the messages of a DTO are the
// rows of sm_dtodevelopfield.
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.SM.MessageCenter.Interface
{
    public class SMSTemplateService : ISMSTemplate
    {
        public void Create(SMSTemplateDTO dto)
        {
            dto.Status = DTOStatus.New;
            new NewDTOPersister().SaveDto(dto);
        }

        public IList<SMSTemplateDTO> FindList(string whereSql)
        {
            return new NewDTOPersister().Search(new SMSTemplateDTO(), new OqlCommand { WhereOql = whereSql }).Cast<SMSTemplateDTO>().ToList();
        }

        public SMSTemplateDTO FindByID(string id)
        {
            return (SMSTemplateDTO)new NewDTOPersister().SearchByID(new SMSTemplateDTO(), id);
        }

        /// <summary>The template of the message object (a voucher type's id, an alert's code), null if it has none.</summary>
        public SMSTemplateDTO FindDtoByObject(string messageObject)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("object", messageObject);
            object id = session.findValue("select id from sm_smstemplate where messageobject = @object");
            return id == null ? null : FindByID(id.ToString());
        }

        public IList<string> getDTODevelopFields(string dtoName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("dto", dtoName);
            return session.findDataTable("select fieldname from sm_dtodevelopfield where dtoname = @dto").Rows.Cast<DataRow>()
                .Select(r => r["fieldname"].ToString().ToLower()).ToList();
        }
    }
}
