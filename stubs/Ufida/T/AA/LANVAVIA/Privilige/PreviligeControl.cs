// Stand-in for the archives module's rights helper (Ufida.T.AA.LANVAVIA.Privilige.PreviligeControl): the signed-in user's id.
using Ufida.T.BAP.Base;

namespace Ufida.T.AA.LANVAVIA.Privilige
{
    public static class PreviligeControl
    {
        public static string GetUserID()
        {
            return BusinessContext.Current.UserInfo == null ? null : BusinessContext.Current.UserInfo.UserID;
        }
    }
}
