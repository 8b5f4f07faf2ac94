// Stand-in for the platform's role (group) DTO (Ufida.T.EAP.Privilege.GroupDTO).
using System;

namespace Ufida.T.EAP.Privilege
{
    [Serializable]
    public class GroupDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>The role's users work at the head office.</summary>
        public bool IsHeadQuarters { get; set; }
    }
}
