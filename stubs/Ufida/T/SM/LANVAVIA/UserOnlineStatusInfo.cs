// Stand-in for the platform's online session record (Ufida.T.SM.LANVAVIA.UserOnlineStatusInfo): a row of eap_useronline.
namespace Ufida.T.SM.LANVAVIA
{
    public class UserOnlineStatusInfo
    {
        /// <summary>The account the session is signed in to (its id, as the function locks are kept by).</summary>
        public string AccountNum { get; set; }
        public string UserID { get; set; }
    }
}
