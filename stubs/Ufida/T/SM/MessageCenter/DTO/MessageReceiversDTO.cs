// Stand-in for the platform's receiver of a message rule (Ufida.T.SM.MessageCenter.DTO.MessageReceiversDTO): a person, user, member,
// or a bare e-mail address / phone number.
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.SM.MessageCenter.DTO
{
    [Serializable]
    public class MessageReceiversDTO : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.AA.DTO.PersonDTO PersonDTO { get; set; }
        public Ufida.T.EAP.Privilege.UserDTO UserDTO { get; set; }
        public Ufida.T.AA.DR.DTO.MemberDTO MemberDTO { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string Department { get; set; }
        public object IdpersonDTO { get; set; }
        public string PersonCode { get; set; }
        public string PersonName { get; set; }
        public object IduserDTO { get; set; }
        public string UserAccount { get; set; }
        public string UserName { get; set; }
        public object IdmessageRule { get; set; }
        public EnumItem MessageType { get; set; }
        public object IdMember { get; set; }
    }
}
