// Stand-in for the cloud platform's page base (Ufida.T.EAP.GZQ.LANVAVIA.CSPPageBase): no cloud service is reachable from here, so the
// account is never bound to a cloud organisation, the user to no cloud account, and every connection check fails.
using System;
using System.Web.UI;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.GZQ.DTO;

namespace Ufida.T.EAP.GZQ.LANVAVIA
{
    public class CSPPageBase : Page
    {
        public CSPOrgRelationDTO OrgRelationObj
        {
            get { return new CSPOrgRelationDTO { BindState = CSPOrgBindState.UNDIFINED }; }
        }

        public CSPUserRelationDTO UserRelationObj
        {
            get { return new CSPUserRelationDTO { BindState = CSPUserBindSate.UnBind }; }
        }

        /// <summary>The signed-in user manages the account (the system administrator).</summary>
        public bool IsAccountManager
        {
            get { return BusinessContext.Current.UserInfo != null && BusinessContext.Current.UserInfo.IsAdmin; }
        }

        public bool CheckConnection()
        {
            return false;
        }

        public bool CheckCSPAppConnection()
        {
            return false;
        }

        public bool IsBindCSPUserAcc()
        {
            return UserRelationObj.BindState == CSPUserBindSate.ACCEPT;
        }

        public DateTime? GetCSPLastConnectTime()
        {
            return null;
        }

        public string GetErrorMsg(string errorCode)
        {
            return errorCode == "ConnectionError" ? "无法连接到云服务" : "错误代码：" + errorCode;
        }
    }
}
