/*
 * Chooses a handler per request by matching substrings of the lower-cased URL. A new handler is
 * created every time, so ReleaseHandler has nothing to do.
 */
using Ufida.T.EAP.Logging;
using System;
using System.Web;
using System.Web.SessionState;

namespace Ufida.T.EAP.TPCloudAppHandle
{
    public class HttpHandleFactory : System.Web.IHttpHandlerFactory, System.Web.SessionState.IRequiresSessionState
    {
        public System.Web.IHttpHandler GetHandler(System.Web.HttpContext context, string requestType, string url, string pathTranslated)
        {
            // "host" in the path or query is checked first, so a path containing both "host" and
            // "lightappurl" goes to HostRegistHandle. The "lightappurl" test needs the URL to end
            // with it, so ".../lightappurl?versionno=2" falls through to GetHostHandle.
            if (context.Request.Url.PathAndQuery.ToLower().IndexOf("host") > 0)
            {
                return new HostRegistHandle();
            }
            else if (context.Request.Url.ToString().ToLower().IndexOf("serverurl") > 0)
            {
                return new GetHostHandle();
            }
            else if (context.Request.Url.ToString().ToLower().EndsWith("lightappurl"))
            {
                return new MelrilinAppHandle();
            }
            else
            {
                return new GetHostHandle();
            }
        }

        public void ReleaseHandler(System.Web.IHttpHandler handler)
        {
        }
    }
}
