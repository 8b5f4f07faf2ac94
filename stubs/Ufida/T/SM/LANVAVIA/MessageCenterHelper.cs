// Stand-in for the platform's message-center page helper (Ufida.T.SM.LANVAVIA.MessageCenterHelper).
using System.Web;

namespace Ufida.T.SM.LANVAVIA
{
    public static class MessageCenterHelper
    {
        /// <summary>The current page is not to be cached by the browser.</summary>
        public static void SetNoCachePage()
        {
            HttpResponse response = HttpContext.Current.Response;
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            response.Cache.SetNoStore();
            response.Expires = 0;
        }
    }
}
