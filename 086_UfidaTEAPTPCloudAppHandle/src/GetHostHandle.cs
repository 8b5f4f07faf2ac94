/*
 * HTTP handler that answers with the host address for the organisation named in the "authInfo"
 * token. Static fields hold a remote INetJoinIPRecive service, a channel service and one config
 * item shared by every instance. The constructor loads that config from the channel while it is
 * still empty. ParseContext validates the token with CommondUtil.CheckSec and asks the remote
 * service for the host by orgId. It writes that host, or a T10108 JSON error, as the response
 * body.
 */
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Client;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.NetJoin.Interface;
using Ufida.T.EAP.NetJoin.Utility;
using Ufida.T.EAP.NetJoin.DTO;
using System;
using System.Web;
using System.Web.SessionState;

namespace Ufida.T.EAP.TPCloudAppHandle
{
    /// <summary>
    /// 获取客户端数据库地址IP
    /// </summary>
    public class GetHostHandle : System.Web.IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Remote service address, fixed at type load from the current host and the upgrade port.
        /// </summary>
        static string hostWithPort = ClientConstants.nowUseHost + ":" + ServerConstants.UpgradePort;

        static INetJoinIPRecive srv = ServiceFactory.getService(typeof(INetJoinIPRecive), new CallParas(hostWithPort)) as INetJoinIPRecive;
        static INetJoinChannel channel = ServiceFactory.getService(typeof(INetJoinChannel)) as INetJoinChannel;
        private static ILog logSrv = LogManager.GetLogger(typeof(GetHostHandle));


        /// <summary>
        /// An empty DataHttp means the config has not been loaded yet.
        /// </summary>
        private static ConfigItem item = new ConfigItem();

        #region IHttpHandler 成员

        private static object configLock = new object();

        public bool IsReusable
        {
            get { return false; }
        }

        //构造
        public GetHostHandle()
        {
            try
            {
                // Config is fetched only while DataHttp is empty. The channel is looked up again
                // inside the lock if the static lookup returned null.
                if (string.IsNullOrEmpty(item.DataHttp))
                {
                    lock (configLock)
                    {
                        if (null == channel)
                        {
                            channel = ServiceFactory.getService(typeof(INetJoinChannel)) as INetJoinChannel;
                        }
                        item = channel.GetConfig();
                    }
                }
            }
            catch (Exception e)
            {
                // On failure DataHttp gets a fixed fallback address, so later constructors skip
                // the reload.
                item.DataHttp = "http://cloudproxy.example";
                logSrv.Error(e.Message);
            }
        }

        public void ProcessRequest(System.Web.HttpContext context)
        {
            ParseContext(context);
        }

        private void ParseContext(System.Web.HttpContext context)
        {
            string appKeyPara = context.Request.Headers["authInfo"];
            string orgId = string.Empty;
            string appKey = string.Empty;
            // Default value only. Every branch below overwrites it, unless CheckSec throws on a
            // malformed token.
            string hosturl = item.DataHttp + "/Melrilin";
            if (CommondUtil.CheckSec(appKeyPara, ref appKey, ref orgId))
            {
                try
                {
                    hosturl = srv.GetMelrilinHost(orgId);
                }
                catch (Exception ex)
                {
                    logSrv.Error(ex.Message);
                    // A service failure answers with code T10108 and the exception message in
                    // "messages".
                    hosturl = "{\"code\":\"T10108\",\"data\":\"\",\"messages\":\" " + ex.Message + " \"}";
                }
            }
            else
            {
                hosturl = "{\"code\":\"T10108\",\"data\":\"\",\"messages\":\"Authentication Error \"}";
            }
            // Logged at Error level on every request.
            logSrv.Error("return host:" + hosturl);
            context.Response.Write(hosturl);
        }
        #endregion
    }
}
