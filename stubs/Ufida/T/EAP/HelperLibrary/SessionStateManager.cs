// Stand-in for the platform's session helper as the report designer names it (Ufida.T.EAP.HelperLibrary.SessionStateManager): a value
// of the ASP.NET session, as Ufida.T.BAP.Util.SessionStateManager gives it.
namespace Ufida.T.EAP.HelperLibrary
{
    public static class SessionStateManager
    {
        public static T GetSession<T>(string key)
        {
            return Ufida.T.BAP.Util.SessionStateManager.GetSession<T>(key);
        }
    }
}
