// Stand-in for the platform's business context (Ufida.T.BAP.Base.BusinessContext): the signed-in user of the request (Session["UserInfo"],
// as the sign-in stand-in keeps it), or, outside a request, the one set on this thread.
using System;
using System.Web;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.BAP.Base
{
    public class BusinessContext
    {
        [ThreadStatic]
        private static UserInfo threadUser;

        public static BusinessContext Current
        {
            get { return new BusinessContext(); }
        }

        public UserInfo UserInfo
        {
            get
            {
                HttpContext context = HttpContext.Current;
                if (context != null && context.Session != null && context.Session["UserInfo"] is UserInfo)
                    return (UserInfo)context.Session["UserInfo"];
                return threadUser;
            }
            set
            {
                HttpContext context = HttpContext.Current;
                if (context != null && context.Session != null)
                    context.Session["UserInfo"] = value;
                else
                    threadUser = value;
            }
        }

        /// <summary>The account-information service of the signed-in account.</summary>
        public Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo AccountInfo
        {
            get { return (Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)); }
        }
    }
}
