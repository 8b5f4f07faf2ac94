/*
 * Serves a page that, on every load, registers itself with AjaxPro and writes client-side script
 * arrays: the organization name when its bind state is UNDIFINED, and a "1"/"0" joined flag. The
 * client can then call AjaxGetRedirectUrl, which first passes CheckConnection, then returns the
 * same joined flag with a redirect URL from CSPUrlManager and records one of two statistic actions
 * chosen by that flag. IsJoined is shared by both paths.
 */
using System;
using System.Web;
using System.Web.UI;
using Ufida.T.EAP.GZQ.LANVAVIA;
using Ufida.T.EAP.GZQ.DTO;


    /// <summary>
    /// IRequiresSessionState gives the page session access, alongside the ReadWrite session
    /// requirement on the Ajax method.
    /// </summary>
    public class RegistOrg : RegistOrgPageBase, System.Web.SessionState.IRequiresSessionState
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;

        #region 内部属性
        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
        }
        protected System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }

        #endregion 内部属性
        #region Page事件
        /// <summary>
        /// 页面加载，注册Ajax类型并向前端输出绑定信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Ajax registration and the script arrays are written into each response, so they run
            // on every load, postbacks included.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(RegistOrg));

            #region 绑定前端JS
            CSPOrgRelationDTO bindOrg = this.OrgRelationObj;
            // The orgName array is declared only in the UNDIFINED state; in any other state the
            // client gets no orgName. The encoded name is wrapped in single quotes so it becomes a
            // JavaScript string literal.
            if (bindOrg.BindState == CSPOrgBindState.UNDIFINED)
            {
                Page.ClientScript.RegisterArrayDeclaration("orgName", "'" + HttpUtility.JavaScriptStringEncode(bindOrg.CSPOrgObj.OrgName) + "'");
            }
            Page.ClientScript.RegisterArrayDeclaration("isJoined", "'" + (IsJoined() ? "1" : "0") + "'");
            #endregion
        }
        #endregion Page事件

        #region Ajax方法

        /// <summary>
        /// 获取跳转页面的相对地址  如果地址的第二个元素为空，则可能是没有绑定成果消息，也可能是获取成果绑定页面地址失败
        /// </summary>
        /// <param name="absoluteUrl">绝对地址</param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public string[] AjaxGetRedirectUrl(string absoluteUrl)
        {
            // A failed check throws, so the caller receives an error built from GetErrorMsg
            // instead of a URL pair.
            if(!CheckConnection()){
                  throw new Exception(GetErrorMsg("ConnectionError"));
            }
            string[] urls = new string[2];

            CSPUrlManager urlManager = new CSPUrlManager(absoluteUrl);
            urls[0] = IsJoined() ? "1" : "0";
            urls[1] = urlManager.GetRegOrgPageRedirectUrl();

            // This branches on the stored flag rather than calling IsJoined again, so the recorded
            // action always matches the returned urls[0].
            if (urls[0] == "1") //加入的用户的页面访问次数
            {
                StatisticHelper.RecordAction("00580028570002"); 
            }
            else //未加入成果的用户的页面访问次数
            {
                StatisticHelper.RecordAction("00580028570001");
            }

            return urls;
        }

        /// <summary>
        /// 加入成果返回true；未加入成果为false；(未知用户为false)
        /// </summary>
        /// <returns></returns>
        private bool IsJoined()
        {
            CSPUserRelationDTO relationUserDTO = this.UserRelationObj;
            // A missing user relation counts as not joined; only the ACCEPT state returns true.
            if(relationUserDTO==null) return false;
            if (relationUserDTO.BindState == CSPUserBindSate.ACCEPT)
            {
                return true;
            }
            return false;
        }
        #endregion Ajax方法

    }
