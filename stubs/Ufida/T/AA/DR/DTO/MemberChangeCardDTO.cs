// Stand-in for the member card-change DTO of the platform's archives module (Ufida.T.AA.DR.DTO.MemberChangeCardDTO).
using System;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class MemberChangeCardDTO : Ufida.T.EAP.Domains.DTO
    {
        public MemberDTO Member { get; set; }
        public string NewCardCode { get; set; }
        public string NewCode { get; set; }
        public string HandPerson { get; set; }
    }
}
