// Stand-in for the platform's user DTO as the user service hands it out (Ufida.T.EAP.Privilege.UserDTO), with the user's marketing
// organisation.
using System;

namespace Ufida.T.EAP.Privilege
{
    [Serializable]
    public class UserDTO : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.AA.DTO.MarketingOrganDTO MarketingOrganDTO { get; set; }
        public bool IsStoped { get; set; }
        public string PersonName { get; set; }
        /// <summary>The marketing organisation (head office or branch) the user belongs to.</summary>
        public object IdMarketingOrgan { get; set; }
        public string Password { get; set; }
        /// <summary>The id of the user's role (group).</summary>
        public object Idgroup { get; set; }
        public string PersionName { get; set; }
        public System.Guid PersionId { get; set; }
        public object IdPerson { get; set; }
        public string Memo { get; set; }
        public string Email { get; set; }
        public string EsnAccount { get; set; }
        /// <summary>Whether marketing organisations are set up (the user then belongs to one).</summary>
        public bool EnabledMarketingOrganId { get; set; }
    }
}
