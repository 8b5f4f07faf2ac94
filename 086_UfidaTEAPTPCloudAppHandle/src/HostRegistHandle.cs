/*
 * HTTP handler that registers a client host. When the "authInfo" header equals EndMD5 of a fixed
 * key, it passes the "tplusserver" header and the caller IP to INetJoinIPRecive.RegCleintHost. It
 * writes "true" on success, or "false" if that call throws.
 */
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.NetJoin.Interface;
using Ufida.T.EAP.NetJoin.Utility;
using System;
using System.Web;
using System.Web.SessionState;

namespace Ufida.T.EAP.TPCloudAppHandle
{
	public class HostRegistHandle : System.Web.IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        private ILog log = LogManager.GetLogger(typeof(HostRegistHandle));
        static INetJoinIPRecive srv = ServiceFactory.getService(typeof(INetJoinIPRecive)) as INetJoinIPRecive;


        #region IHttpHandler 成员

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(System.Web.HttpContext context)
        {
            ParseContext(context);
        }

        private void ParseContext(System.Web.HttpContext context)
        {
            string hostHeader = context.Request.Headers["authInfo"];
            // The expected hash is recomputed on every request.
            String warpKey = TSecurity.EndMD5("HOST_REGISTER_SECRET_PLACEHOLDER");
            // Exact, case-sensitive comparison. A missing or different header writes nothing,
            // leaving the response empty.
            if (hostHeader == warpKey)
            {
                string tplushost = context.Request.Headers["tplusserver"];
                string ip = CommondUtil.GetIPAddress();
                try
                {
                    srv.RegCleintHost(tplushost, ip);
                    context.Response.Write("true");
                }
                catch (Exception e)
                {
                    log.Error(e.Message);
                    context.Response.Write("false");
                }
            }
        }
        #endregion
    }
}
