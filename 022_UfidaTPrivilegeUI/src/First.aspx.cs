/*
 * Backs a page for managing user groups and users, exposing server methods to browser script
 * through AjaxPro. On the first load, Page_Load registers the Privilege script resources, the
 * AjaxPro proxy for this type and the page CSS. The remaining methods build the user tree, run
 * checks and delete users or groups. Ajax results are small codes or strings that client script
 * interprets. The checks before deleting a user (DelBeforeChecked, and IsCanDelUser with GetUser
 * and IsLastAccountManager) are separate calls. DeleteUser itself only refuses a user who is still
 * online in the current account.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Privilege;
using System.Web;
using Ufida.T.EAP.DataStruct.Context;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.LANVAVIA;
using Ufida.T.EAP.DataStruct;
using AjaxPro;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.GZQ.Interface;
using Ufida.T.LANVAVIA.Base.ExceptionHandler;


namespace Ufida.T.Privilege.UI
{
    /// <summary>
    /// AjaxNamespace sets the client-side proxy name to "First". IRequiresSessionState lets the
    /// page read and write session state.
    /// </summary>
    [AjaxNamespace("First")]
    public class First : PrivilegePageBase, System.Web.SessionState.IRequiresSessionState
    {
        protected HtmlInputButton GroupAdd;
        protected HtmlInputButton GroupModify;
        protected HtmlInputButton GroupDelete;
        protected HtmlInputButton UserAdd;
        protected HtmlInputButton UserModify;
        protected HtmlInputButton UserDel;
        protected HtmlInputButton btnAuth;
        protected Label Label1;
        protected HtmlForm form1;

        /// <summary>
        /// Casts Context.Profile to DefaultProfile, so another profile type would throw
        /// InvalidCastException here.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
        }
        protected HttpApplication ApplicationInstance
        {
            get { return this.Context.ApplicationInstance; }
        }

        /// <summary>
        /// Each service is resolved from ServiceFactory when the page object is constructed, so
        /// every instance holds its own references.
        /// </summary>
        private IGroupService gs = ServiceFactory.getService<IGroupService>();
        protected IUserService us = ServiceFactory.getService<IUserService>();
        private IAccountOptionService acoption = ServiceFactory.getService<IAccountOptionService>();
        private IAccount accounts = ServiceFactory.getService<IAccount>();
        private IFunctionAuthService functionAuth = ServiceFactory.getService<IFunctionAuthService>();

        /// <summary>
        /// Starts as true and is overwritten from IsSetupMarketOrgan. ParseTreeNodeInfo reads it to
        /// decide whether node text gets the marketing-organ prefix.
        /// </summary>
        protected bool isEnabledMarketingOrgan = true;

        #region page event

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs before the try block, so an exception here skips ExceptionHandlerFactory.
            isEnabledMarketingOrgan = functionAuth.IsSetupMarketOrgan();

            try
            {
                // Script, proxy and CSS registration is done only on the first request, not on
                // postbacks.
                if (!Page.IsPostBack)
                {
                    string[] rss = new string[] { "Privilege" };
                    ResourceHelper.RegisterJSResource(Page, rss);
                    AjaxPro.Utility.RegisterTypeForAjaxNonDefaultScript(typeof(First));
                    new Ufida.T.EAP.BasePage().RegCtlCss(this);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(Page);
            }
        }
        #endregion

        #region callback

        /// <summary>
        /// Returns "2" if the user is online in the current account, "1" if deleted and "0" if
        /// Delete returns false. A BusinessException yields the localized text for its ErrorCode,
        /// and any other exception yields its message. Throws SessionException when no UserInfo is
        /// in session.
        /// </summary>
        [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
        public string DeleteUser(string UserID)
        {
            UserInfo userinfo = Session["UserInfo"] as UserInfo;
            if (userinfo == null)
            {
                throw new SessionException();
            }
            // UserID must be in Guid format, or the Guid constructor throws before the online
            // check runs.
            UserDTO userdto = us.FindById(new Guid(UserID));

            string result = "0";
            // AccountID goes through Convert.ToInt32 and back to string, so the online lookup
            // receives the account number in plain decimal form.
            int currentMasterID = Convert.ToInt32(userinfo.AccountID);
            if (UserOnlineStatusHelp.ExistUserOnlineInf(UserID, currentMasterID.ToString()))
            {
                result = "2";
            }
            else
            {
                try
                {
                    bool deleteResult = us.Delete(userdto);
                    if (deleteResult)
                    {
                        result = "1";
                    }
                    else
                    {
                        result = "0";
                    }
                }
                catch (BusinessException be)
                {
                    result = ResourceHelper.GetResourceValue("Privilege", be.ErrorCode);
                }
                catch (Exception ex)
                {
                    result = ex.Message;
                }
            }

            return result;
        }

        /// <summary>
        /// 字符串数字补0，如001或010

        /// </summary>
        /// <param name="Num"></param>
        /// <returns></returns>

        private string AddZero(int Num)
        {
            // Pads to three digits only for 0 to 99: 5 gives "005", 42 gives "042", while 123
            // stays "123" and -3 stays "-3".
            string result = Num.ToString();
            if (Num >= 0 && Num <= 9)//如果是1位数字，返回00补0格式

            {
                result = "00" + Num.ToString();
            }
            else if (Num >= 10 && Num <= 99)//如果是2位数字，返回0补0格式

            {
                result = "0" + Num.ToString();
            }
            return result;
        }

        /// <summary>
        ///  删除用户之前的检查
        /// </summary>

        /// <param name="userId">用户编码</param>
        /// <returns>检查不通过原因,为空表示合法操作</returns>
        [AjaxMethod]
        public string DelBeforeChecked(string userId)
        {
            var service = ServiceFactory.getService<IWFAuditService>();
            // userId is passed to the workflow service unchanged. Any unhandled task returns the
            // Error005 resource text instead of the empty string.
            bool isExist = service.CheckHasUnHandledWFTasksByUserID(userId);
            if(isExist)
            {
                return Resources.Privilege.Error005;
            }

            return "";
        }

        /// <summary>
        /// 判断是否为最后一个账户管理员
        /// </summary>
        /// <returns></returns>
        private bool IsLastAccountManager(ref string lastuid)
        {
            // Reads the members of the group whose ID is also used as accountManagerID in
            // IsCanDelUser. Only members whose DTO is found, not stopped and whose Code differs
            // from the fixed value are counted.
            UFTable uft = gs.FindUser("F4CD8148-6B07-4E49-97DA-BC3C97049CA2");
            int total = 0;
            if (uft.DataTable != null)
            {
                foreach (DataRow dr in uft.DataTable.Rows)
                {
                    if (dr["UserID"] != null && dr["UserID"] != DBNull.Value)
                    {
                        string uid = dr["UserID"].ToString();
                        UserDTO _userDTO = us.FindById(new Guid(uid)); //排除停用用户和系统管理员用户
                        if (_userDTO != null && _userDTO.IsStoped == false && _userDTO.Code != "6B7812AA-4BD8-4FEF-BE47-3BBEFB0FC49D")
                        {
                            total++;
                            // Overwritten on every counted row, so lastuid ends up holding the
                            // last counted member.
                            lastuid = uid;                            
                        }
                    }
                }
            }
            // Two counted members give false. One gives true, with lastuid set to that user. Zero
            // also gives true but leaves lastuid unchanged.
            return total < 2;
        }

        /// <summary>
        /// 是否可以删除用户
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public bool IsCanDelUser(string userId)
        {
            bool _ret = true;
            string accountManagerID = "F4CD8148-6B07-4E49-97DA-BC3C97049CA2";
            // Only the first group returned by GetUser is examined, so a user in several groups is
            // judged by that one alone.
            string groupid = GetUser(userId);   //当前用户所在组（角色）

            // Users outside that group always return true without further queries.
            if (groupid != "" && groupid.ToUpper().Trim() == accountManagerID.ToUpper())
            {
                string lastuid = "";
                bool islast = IsLastAccountManager(ref lastuid);
                // Blocks deletion only when this user is the single remaining counted member. Case
                // is ignored in the comparison.
                if (islast && lastuid.Equals(userId, StringComparison.CurrentCultureIgnoreCase))
                {
                    return false;
                }
                UFTable uft = accounts.GetAccounts();
                if (uft.DataTable != null)
                {
                    foreach (DataRow dr in uft.DataTable.Rows)
                    {
                        // Also blocks deletion when userId matches any account's cAcc_MasterID.
                        // The match is an exact, case-sensitive string comparison.
                        if (dr["cAcc_MasterID"].ToString() == userId)
                        {
                            return false;
                        }
                    }
                }
            }
            return _ret;
        }
        /// <summary>
        /// 选中一个组，删除该组
        /// </summary>
        /// <param name="GroupID"></param>
        /// <returns></returns>
        [AjaxMethod]
        public int DeleteGroup(string GroupID)
        {
            // Result codes: 3 for the fixed group ID below, 1 when deleted, 2 when Delete returns
            // false, and 0 on DataException. Other exceptions propagate to the caller.
            try
            {
                GroupDTO _gdto = new GroupDTO();
                _gdto.ID = GroupID;
                // The comparison ignores case, so any casing of this ID returns 3 before Delete is
                // called.
                if (GroupID.Equals("CB7CAB4A-C9C4-4350-AC2A-C7AE2A4A4D20", StringComparison.CurrentCultureIgnoreCase))
                {
                    return 3;
                }
                bool result = gs.Delete(_gdto);
                if (result)
                {
                    return 1;
                }
                return 2; //删除失败
            }
            catch (DataException)
            {
                return 0;
            }
        }

        /// <summary>
        /// 判断某用户是否已存在

        /// </summary>
        /// <param name="userId">用户id</param>
        /// <returns></returns>
        [AjaxMethod]
        public bool CheckUserExist(string userId)
        {
            bool result = true;
            // userId must parse as a Guid, or FormatException is thrown.
            Guid id = new Guid(userId);
            UserDTO userDTO = null;

            userDTO = us.FindById(id);
            // A user record with an empty Name is reported as not existing.
            if (userDTO == null || string.IsNullOrEmpty(userDTO.Name))
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// 该组下是否有用户，有用户的不删除

        /// </summary>
        /// <param name="groupNum"></param>
        /// <returns></returns>
        [AjaxMethod]
        public bool CheckUser(string groupNum)
        {
            bool blRet = false;
            // The result comes straight from the group service's CheckUser for this group number.
            blRet=gs.CheckUser(groupNum);
            return blRet;
        }
        public string GetUser(string id)
        {

            string result = "";
            // Returns the ID of the first group object as a string, or "" when the user has no
            // groups.
            var groupList = us.FindGroupObjects(id);
            if (groupList.Count > 0)
            {
                result = Convert.ToString(groupList[0].ID);
            }
            return result;
        }

        [AjaxMethod]
        public bool ExistedGroupName(string groupID)
        {
            // Compares each row's id column with groupID using exact, case-sensitive string
            // equality. It returns true if any row matches and false for an empty or null table.
            DataTable dt = gs.FindAll().DataTable;
            bool result = false;
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["id"].ToString() == groupID)
                    {
                        result = true;
                    }
                }
                if (result == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }
        [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
        public string CheckSessionTimeout()
        {
            // A hard cast, so an entry of another type throws InvalidCastException. A missing
            // entry returns the "sessionnull" sentinel.
            UserInfo userinfo = (UserInfo)Session["UserInfo"];
            if (userinfo == null)
            {
                return "sessionnull";
            }
            else
            {
                return "sessionnotnull";
            }
        }


        [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
        public string GetCurrentUserId()
        {
            // Reads the session through HttpContext.Current and throws SessionException when
            // UserInfo is absent.
            UserInfo userinfo = HttpContext.Current.Session["UserInfo"] as UserInfo;
            if (userinfo == null)
            {
                throw new SessionException();
            }
            return userinfo.UserID;
        }

        [AjaxMethod]
        public List<TreeNodeInfo> LoadTreeNodes(string value)
        {
            // ParseTreeNodeInfo depends on this flag, so it is refreshed here before any node is
            // built.
            isEnabledMarketingOrgan = functionAuth.IsSetupMarketOrgan();

            DataTable dataTable = us.ConstructUserMenu().DataTable;
            List<TreeNodeInfo> treeNodes = new List<TreeNodeInfo>();
            // For a parent ID, returns its children as leaves, sorted by MarketingName and then
            // Name. For "root", returns the top-level rows plus the children of a fixed parent
            // appended at the end.
            if (value != "root")
            {
                // Single quotes are removed from value before it is placed inside the quoted
                // DataTable.Select filter literal.
                foreach (DataRow dataRow in dataTable.Select("ParentID='" + value.Replace("'", "") + "'", "MarketingName asc,Name asc"))
                {
                    TreeNodeInfo node = ParseTreeNodeInfo(dataRow);
                    node.IsLeaf = true;
                    treeNodes.Add(node);
                }
            }
            else
            {
                // Top-level rows are the ones with a DBNull ParentID. They are added in table
                // order, without sorting.
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    if (dataRow["ParentID"] is System.DBNull)
                    {
                        TreeNodeInfo node = ParseTreeNodeInfo(dataRow);
                        node.IsLeaf = true;
                        node.ImageUrl = "Style/Image/folder.png";
                        // Scans every row to find any child of this node. One child is enough to
                        // mark the node as non-leaf, which makes the root pass quadratic in the
                        // row count.
                        foreach (DataRow dr in dataTable.Rows)
                        {
                            if (dr["ParentID"].ToString() == dataRow["Id"].ToString())// 判断是否是子节点
                            {
                                node.IsLeaf = false;
                                break;
                            }
                        }
                        treeNodes.Add(node);
                    }
                }
            }
            //产品列表
            if (value == "root")
            {
                foreach (DataRow dataRow in dataTable.Select("ParentID='A3CEC8DC-257F-4DE9-80B1-D09E2D73135F'", "MarketingName asc,Name asc"))
                {
                    TreeNodeInfo node = ParseTreeNodeInfo(dataRow);
                    node.IsLeaf = true;
                    treeNodes.Add(node);
                }            
            }
            return treeNodes;
        }

        private TreeNodeInfo ParseTreeNodeInfo(DataRow dr)
        {
            TreeNodeInfo treeNodeInfo = new TreeNodeInfo();

            // Builds the display text. For example, MarketingName "East", Name "admin" and
            // RealName "Li" give "(East)admin Li". The prefix appears only when
            // isEnabledMarketingOrgan is true.
            string text = "";
            if (isEnabledMarketingOrgan && dr["MarketingName"] != DBNull.Value)
            {
                text += "("+dr["MarketingName"]+")";
            }

            if (dr["RealName"] is System.DBNull)
            {
                text += dr["Name"].ToString();
            }
            else
            {
                text += dr["Name"].ToString() + " " + dr["RealName"].ToString();
            }
            
            string value = "";
            // The node value has the form lower-case Id, then "#Enable" or "#Disable", then "#"
            // and Category. A Category of X gives "id#Enable#X".
            value = dr["Id"].ToString().ToLower();
            
            string parentId = dr["ParentID"] is System.DBNull ? "" : dr["ParentID"].ToString();            
            string accountmaneger = "F4CD8148-6B07-4E49-97DA-BC3C97049CA2";
            // The accountmaneger node and its direct children are always "#Disable". The stopped
            // label is still appended when isStop is "True".
            if (value.Equals(accountmaneger, StringComparison.CurrentCultureIgnoreCase) || parentId.Equals(accountmaneger, StringComparison.CurrentCultureIgnoreCase))
            {
                value += "#Disable";
                if (dr["isStop"].ToString() == "True")
                {
                    text += " (" + ResourceHelper.GetResourceValue("Privilege", "IsStoped") + ")";
                }
            }
            else if (dr["isStop"].ToString() == "True")
            {
                value += "#Disable";
                text += " (" + ResourceHelper.GetResourceValue("Privilege", "IsStoped") + ")";
            }
            else
            {
                value += "#Enable";
            }
            value += "#" + dr["Category"].ToString();

            // Only Text is HTML-encoded. Value is returned as built.
            treeNodeInfo.Text = HttpUtility.HtmlEncode(text);
            treeNodeInfo.Value = value;
            return treeNodeInfo;
        }

        /// <summary>
        /// 是否已经参加组织
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        [AjaxMethod]
        public bool CheckUserJoinOrg(string userId)
        {
            ICSPService csp = ServiceFactory.getService<ICSPService>();
            // The result comes directly from the CSP service's CheckJoinOrg.
            return csp.CheckJoinOrg(userId);
        }

        /// <summary>
        /// 用户退出组织
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public bool UserQuitOrg(string userId)
        {
            try
            {
                // Any exception from QuitOrg is swallowed and reported as false, and the error
                // details are lost.
                ICSPService csp = ServiceFactory.getService<ICSPService>();
                csp.QuitOrg(userId);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion
    }
}
