// Stand-in for the platform's row-permission service (implements Ufida.T.EAP.Privilege.Interface.IHoldRowAuthService): no
// row-permission rule is kept for any user here, so each condition lets every row through.
using System.Collections.Generic;

namespace Ufida.T.EAP.Privilege.Interface
{
    public class HoldRowAuthService : IHoldRowAuthService
    {
        public string GetDataAuth(string userId, Dictionary<string, string> dtoColumns)
        {
            return " 1=1 ";
        }

        /// <summary>No rule is kept, so every partner class may be seen.</summary>
        public string GetUserPartnerClassAuth()
        {
            return " 1=1 ";
        }
    }
}
