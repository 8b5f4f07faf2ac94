// Stand-in for the platform's login service: unregisters the current session's sign-in (its eap_useronline row). The key's state
// is the device's: this machine has no key, so none was ever there and none was pulled (state 0; 2 would mean pulled).
using System.Web;
using Ufida.T.SM.LANVAVIA;

namespace Ufida.T.SM.Login.Interface
{
    public class LoginService : ILogin
    {
        public void UnRegister()
        {
            if (HttpContext.Current != null && HttpContext.Current.Session != null)
                UserOnlineStatusHelp.DeleteUserOnlineInfBySessionId(HttpContext.Current.Session.SessionID);
        }

        public int GetDogState()
        {
            return 0;
        }

        /// <summary>The licensed sites per module (columns ModelType, ModelTitle, Sites, Comment): none, this machine having no licence.</summary>
        public System.Data.DataTable GetSiteTable()
        {
            var table = new System.Data.DataTable();
            foreach (string column in new[] { "ModelType", "ModelTitle", "Sites", "Comment" })
                table.Columns.Add(column);
            return table;
        }

        /// <summary>The licence is the finance-business bundle: there is no licence here.</summary>
        public bool IsBizFiPack()
        {
            return false;
        }

        /// <summary>The cloud space is not to be had: no user is linked to it, so there is no link to remove.</summary>
        public bool SSORemoveAssociateForEsn(string userId)
        {
            return false;
        }
    }
}
