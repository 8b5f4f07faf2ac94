// Stand-in for the platform's row-permission service (Ufida.T.EAP.Privilege.Interface.IHoldRowAuthService).
using System.Collections.Generic;

namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IHoldRowAuthService
    {
        /// <summary>The " and ..." permission conditions of the user over the given DTO -> column map.</summary>
        string GetDataAuth(string userId, Dictionary<string, string> dtoColumns);
        /// <summary>The condition on the partner classes the signed-in user may see.</summary>
        string GetUserPartnerClassAuth();
    }
}
