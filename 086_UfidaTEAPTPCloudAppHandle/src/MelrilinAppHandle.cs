/*
 * HTTP handler that returns light-app download URLs for an organisation. It builds a default JSON
 * result: TPCL200 "Enterprise Not Exist!", or TPCL102 "Bad request" when the body is empty. That
 * result is replaced by IPackageService.GetLightAppUrl's answer only when the authInfo token
 * passes CommondUtil.CheckSec. The versionno and orgId values come from Request.Params, which
 * merges the query string, form, cookies and server variables.
 */
using Ufida.T.EAP.Logging;
using System;
using System.Web;
using System.Web.SessionState;

namespace Ufida.T.EAP.TPCloudAppHandle
{
    public class MelrilinAppHandle : System.Web.IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Typed by GetHostHandle, so these entries are logged under that handler's category.
        /// </summary>
        static ILog logSrv = LogManager.GetLogger(typeof(GetHostHandle));

        static Ufida.T.EAP.Package.Interface.IPackageService srv = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Package.Interface.IPackageService)) as Ufida.T.EAP.Package.Interface.IPackageService;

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
            string url = context.Request.Url.ToString().ToLower();
            int startpos = url.IndexOf("lightappurl");
            string appKeyPara = context.Request.Headers["authInfo"];
            string body = CommondUtil.GetInputData(context);
            int versionno = 0;
            string orgId = string.Empty;
            Ufida.T.EAP.Package.Interface.Result retResult = new Ufida.T.EAP.Package.Interface.Result();
            string strjson = "";
            
            retResult = new Ufida.T.EAP.Package.Interface.Result
            {
                Code = "TPCL200",
                Data = new Ufida.T.EAP.Package.Interface.Body
                {
                    AndroidUrl = "",
                    IOSUrl = "",
                    Versionno = -1
                },
                Message = "Enterprise Not Exist!"
            };

            logSrv.Warn("content:" + body);
            // Parameters are read only for a non-empty body. Otherwise versionno stays 0 and orgId
            // stays empty.
            if (body.Length > 0)
            {
                // A non-numeric versionno fails TryParse, which leaves versionno at 0.
                if (context.Request.Params["versionno"] != null && int.TryParse(context.Request.Params["versionno"].ToString(), out versionno))//获取版本号
                {
                    versionno = System.Convert.ToInt32(context.Request.Params["versionno"]);
                }
                if (context.Request.Params["orgId"] != null)
                {
                    orgId = context.Request.Params["orgId"].ToString();
                }
                logSrv.Warn("HorgId:" + orgId);
            }
            else
            {
                retResult = new Ufida.T.EAP.Package.Interface.Result
                {
                    Code = "TPCL102",
                    Data = new Ufida.T.EAP.Package.Interface.Body
                    {
                        AndroidUrl = "",
                        IOSUrl = "",
                        Versionno = -1
                    },
                    Message = "Bad request"
                };
            }

            // The default is serialised before the token check, so it is sent unchanged when
            // authInfo is missing or fails.
            strjson = retResult.ToJson();

            if (!string.IsNullOrEmpty(appKeyPara))
            {
                logSrv.Error("secKey: [hidden]");
                // Only the token hash is checked. orgId comes from Params, not from the token, so
                // a valid token with an empty body calls GetLightAppUrl with an empty orgId and
                // version 0.
                bool issec = CommondUtil.CheckSec(appKeyPara, body, versionno, orgId);
                logSrv.Error("secKeyorgId:" + orgId.ToString());
                logSrv.Error("CheckSec:" + issec.ToString());
                if (issec)
                {
                    strjson = srv.GetLightAppUrl(orgId, versionno);
                }
            }
            context.Response.Write(strjson);
        }
    }
}
