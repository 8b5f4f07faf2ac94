using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Portal.DTO;
using Ufida.T.EAP.Portal.Interface;
using Ufida.T.SM.Login.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.LANVAVIA;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.DataStruct;

using AjaxPro;
using Ufida.T.SM.ExternalAccount.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Domains;
using System.Security.Cryptography;
using System.Text;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.SM.LANVAVIA;
using Ufida.T.SM.Esn.Interface;
using Ufida.T.EAP.ErrorInfo;
using System.Runtime.Remoting.Messaging;
using Ufida.T.SM.Login.LANVAVIA;
using System.Collections.Specialized;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Privilege;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.SM.CommonInterface;
using Ufida.T.BAP.Base.PagePreCondition.Interface;

namespace Ufida.T.CodeBehind
{
    [AjaxNamespace("_Default")]
    public class Default
    {
        [ThreadStatic]
        private static UFTable ufData;
        private static UFTable ufAData;
        [AjaxMethod]
        public object GetDynamicValues()
        {
            UserInfo ctx = (UserInfo)(HttpContext.Current.Session["UserInfo"]);

            string VersionType = ctx.VersionType.ToString().ToUpper();
            string Account = ctx.Account;
            string PersonName = ctx.PersonName;
            string LoginDate = ctx.LoginDate.ToString("yyyy-MM-dd");
            LoginManager login = new LoginManager();
            bool HasDog = login.HasDog(ctx.VersionType);
            //获取摘要栏显示过期，未激活，免费版等信息
            IPortalSet PortalSetDogIDServ = ServiceFactory.getService(typeof(IPortalSet)) as IPortalSet;
            System.Data.DataTable dt = PortalSetDogIDServ.GetSystemIsShow();
            string strFreeVersionChinese = "SysManage3142";
            if (dt.Rows.Count == 1)
            {
                switch (Convert.ToInt32(dt.Rows[0][1]))
                {
                    case 1: strFreeVersionChinese = "SysManage3160"; break;
                    case 0: strFreeVersionChinese = "SysManage3143"; break;
                    default: strFreeVersionChinese = "SysManage3142"; break;
                }
            }
            strFreeVersionChinese = ResourceHelper.GetResourceValue("SysManage", strFreeVersionChinese);
            string VersionValue = ResourceHelper.GetResourceValue("SysManage", "SysManage2344");
            string CompanyName = login.GetCompanyNameFromDog();
            ISkin skin = ServiceFactory.getService(typeof(ISkin)) as ISkin;
            UFTable skinuft = skin.GetUserSkin();
            System.Data.DataTable skindata = skinuft.DataTable;
            if (skindata.Rows.Count != 0)
            {
                foreach (DataRow dr in skindata.Rows)
                {
                    HttpContext.Current.Session["Skin"] = dr["Skin"];
                }
            }
            string url = HttpContext.Current.Request.ApplicationPath != "/" ? HttpContext.Current.Request.ApplicationPath + "/" : "/";
            return new { Url = url, VersionType = VersionType, Account = Account, PersonName = PersonName, LoginDate = LoginDate, FreeVersionChinese = strFreeVersionChinese, HasDog = HasDog, VersionValue = VersionValue, CompanyName = CompanyName };
        }

        [AjaxMethod]
        public List<MenuView> GetMenuTable()
        {
            try
            {
                UserInfo ctx = (UserInfo)(HttpContext.Current.Session["UserInfo"]);
                List<MenuView> menuList = new List<MenuView>();
                menuList = InitMenu(ctx);
                //设置所有带*菜单的权限
                IPortalSet getSetMenuPurviewItem = ServiceFactory.getService(typeof(IPortalSet)) as IPortalSet;
                getSetMenuPurviewItem.SetMenuPurviewItem();
                return menuList;
            }
            catch (Exception e)
            {
                throw new Exception(e.Message + e.StackTrace);
            }
        }

        [AjaxMethod]
        public List<string> GetSysIds()
        {
            List<string> sysIds = new List<string>();
            Ufida.T.EAP.Interface.IEnumService e = ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IEnumService)) as Ufida.T.EAP.Interface.IEnumService;
            EnumItem[] items = e.GetEnumItems("078E6AF3-105B-476D-8E08-8B8114EF3524", 0);
            if (items != null && items.Length > 0)
            {
                foreach (EnumItem item in items)
                {
                    sysIds.Add(item.Name);
                }
            }
            return sysIds;
        }

        [AjaxMethod]
        public List<Array> GetOftenUseTable()
        {
            IOftenUsingFunc PortalSetServ = ServiceFactory.getService(typeof(IOftenUsingFunc)) as IOftenUsingFunc;
            UFTable tab = PortalSetServ.GetOftenUsingFuncByUser();
            List<Array> OftenUse = new List<Array>();
            //收到硬编码的菜单，若去掉后又没有加上，暂时又会出现未授权的问题。
            string[] ss = new string[] { "单据查询", "", "Portal/VoucherQuery.aspx" };
            string[] ay = new string[] { "待审核业务", "", "Portal/ToBeAudit.html" };
            OftenUse.Add(ss);
            OftenUse.Add(ay);

            IDogWrapper PortalSetDogIDServ = ServiceFactory.getService(typeof(IDogWrapper)) as IDogWrapper;
            string strThreeSeriesDogID = PortalSetDogIDServ.GetMyDogIDString();
            foreach (DataRow dr in tab.DataTable.Rows)
            {
                string name = dr["Name"].ToString();
                string code = dr["Code"].ToString();
                string url = dr["RequestUrl"].ToString();
                if (string.Compare("ChanService", code, true) == 0)
                {//助手
                    url = string.Format("http://chat.support-portal.example:9098/view/user/enduser.jsp?producttype=melrilin&barcode={0}&copaccount=&coppword=", strThreeSeriesDogID);
                }
                if (string.Compare("ESN01", code, true) == 0)
                {//服务平台ESN
                    url = GetLoginEnsUrl();
                }
                if (string.Compare("LanmeriaPay02", code, true) == 0)
                {//支付
                    url = "https://pay.pay-portal.example/cjzf/login.jsp";
                }
                string[] strs = new string[] { name, code, url };
                OftenUse.Add(strs);
            }
            return OftenUse;
        }

        [AjaxMethod]
        public bool InsertHistroy(string url, string text, string code)
        {
            bool blnCallSucceed = true;
            try
            {
                IPortalSet PortalSetServ = ServiceFactory.getService(typeof(IPortalSet)) as IPortalSet;
                blnCallSucceed = PortalSetServ.InsertHistory(code.Trim(), text.Trim(), url.Trim());
            }
            catch (Exception)
            {
                blnCallSucceed = false;
            }
            return blnCallSucceed;
        }

        [AjaxMethod]
        public List<Array> GetHistroyTable()
        {
            List<Array> histories = new List<Array>();
            IPortalSet PortalSetServ = ServiceFactory.getService(typeof(IPortalSet)) as IPortalSet;
            DataSet ds = PortalSetServ.GetHistoryTable();
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                string url = ds.Tables[0].Rows[i]["Url"].ToString().Trim();
                string text = HttpContext.Current.Server.HtmlEncode(
                    ds.Tables[0].Rows[i]["Name"].ToString().Trim());
                string code = ds.Tables[0].Rows[i]["Code"].ToString().Trim();
                string[] strs = new string[] { url, text, code };
                histories.Add(strs);
            }
            return histories;
        }

        /// <summary>
        /// 修改自主创建页标识（正常页、扩展页、第三代）
        /// </summary>
        [AjaxMethod]
        public void ChangePortalPage()
        {
            var PortalSetServ = ServiceFactory.getService(typeof(IPortalSet)) as IPortalSet;
            var dInt = PortalSetServ.GetSystemIsShow();
            if (dInt.Rows.Count == 1)
            {
                int intIsChinaShown = int.Parse(dInt.Rows[0][1].ToString());
                intIsChinaShown = ++intIsChinaShown == 3 ? 0 : intIsChinaShown;
                PortalSetServ.UpdateAccInformation(intIsChinaShown);
            }
        }
        /// <summary>
        /// 外部接入（ESN）登录T+，隐藏门户框架界面
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public bool IsNeedHideMenu()
        {
            if (HttpContext.Current.Session["SSO_EsnCallerParam"] == null)
            {
                return false;
            }
            EsnCallerParam param = HttpContext.Current.Session["SSO_EsnCallerParam"] as EsnCallerParam;
            return param.ActionType != MelriLinActionTypeEnum.NoCall && (param.MenuCode == "DI25" || string.IsNullOrEmpty(param.MenuCode));
        }

        /// <summary>
        /// 是否可以查看外部单据
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public bool IsSeeVoucherFromOuter()
        {
            if (HttpContext.Current.Session["SSO_EsnCallerParam"] == null)
            {
                return false;
            }
            EsnCallerParam param = HttpContext.Current.Session["SSO_EsnCallerParam"] as EsnCallerParam;
            return param.ActionType != MelriLinActionTypeEnum.NoCall && !string.IsNullOrEmpty(param.MenuCode);
        }

        /// <summary>
        /// 用户退出UnRegisterPage
        /// </summary>
        [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
        public bool UnRegisterPage()
        {
            bool blnCallSucceed = true;
            try
            {
                //通知机构并发管理接口，清除Session相关数据
                string sessionID = HttpContext.Current.Session.SessionID;

                //清理用户在线状态
                UserOnlineStatusHelp.DeleteUserOnlineInfBySessionId(sessionID);

                IMutex mutexServ = ServiceFactory.getService(typeof(IMutex)) as IMutex;
                mutexServ.ClearApplyAsUserBySession(sessionID);
                UserInfo ctx = (UserInfo)(HttpContext.Current.Session["UserInfo"]);

                if (ctx != null)
                {
                    IHoldFunctionAuthService HFAuthServ = ServiceFactory.getService(typeof(IHoldFunctionAuthService)) as IHoldFunctionAuthService;
                    HFAuthServ.ClearAuthCache(ctx.UserID);
                }
                
                HttpContext.Current.Session["Skin"] = null; //清理用户当前皮肤的Session
                //通知登陆日志管理接口，清除Session相关数据
                ILogin logService = ServiceFactory.getService(typeof(ILogin)) as ILogin;
                logService.UnRegister();//记录退出登陆日志

                //记录操作日志
                IOperationLogService _service = (IOperationLogService)ServiceFactory.getService(typeof(IOperationLogService));
                _service.AddLog(BringType.Normal, "SYS", "SYS00", ResourceHelper.GetResourceValue("SysManage", "SysManage2166"), Status.Success, "", "");

                //退出登陆
                System.Web.Security.FormsAuthentication.SignOut();

                //释放前先暂存
                string RSURL = HttpContext.Current.Session["RSURL"] + "";
                string JSRSURL = HttpContext.Current.Session["JSRSURL"] + "";
                string AJAXJSRSURL = HttpContext.Current.Session["AJAXJSRSURL"] + "";

                HttpContext.Current.Session.Clear();

                if (RSURL == "") RSURL = null;
                if (JSRSURL == "") JSRSURL = null;
                if (AJAXJSRSURL == "") AJAXJSRSURL = null;
                RSServer.InitResourceServer(RSURL, JSRSURL, AJAXJSRSURL);

            }
            catch (Exception) { blnCallSucceed = false; }
            return blnCallSucceed;

        }

        /// <summary>
        /// 调用机构并发互斥接口，前端跳转检查，同时清除之前的占用信息。
        /// </summary>
        /// <param name="munCode">菜单编号</param>
        /// <param name="requestUrl">请求地址</param>
        /// <returns>错误信息</returns>
        [AjaxMethod]
        public string GetMutexInfo(string munCode, string requestUrl)
        {
            //检查并发互斥信息
            string strMsg = string.Empty;
            try
            {
                //当单点登录sessionID为空时或单ess登录时，获取session
                UserInfo ctx = HttpContext.Current.Session["UserInfo"] as UserInfo;
                if (ctx == null)
                    throw new SessionException();

                List<string> functionCodes = new List<string>();
                IMutex MutexServ = ServiceFactory.getService(typeof(IMutex)) as IMutex;
                if (MutexServ != null)
                    functionCodes = MutexServ.GetFunctionCodes(munCode);

                if (functionCodes.Count == 0)
                {
                    functionCodes.Add(munCode);
                }
                else if (functionCodes[0] == "")
                {
                    functionCodes[0] = munCode;
                }

                string[] fcodes = functionCodes.ToArray();
                string code = munCode;
                if (fcodes.Length > 0) code = fcodes[0];
                if (string.Compare(code, "SYS0104", true) == 0)
                {
                    MutexServ.CheckUserFunction(ctx.AccountID);
                }

                IPagePreConditionService service = ServiceFactory.getService(typeof(IPagePreConditionService)) as IPagePreConditionService;
                service.Validate(requestUrl, munCode, fcodes);
            }
            catch (BusinessException business)
            {
                string resourceValue = ResourceHelper.GetResourceValue("SysManage", business.ErrorCode);
                if (!string.IsNullOrEmpty(resourceValue))
                {
                    strMsg = string.Format(resourceValue, ResourceHelper.GetResourceValue("SysManage", business.OperatingValue));
                }
                else
                {
                    strMsg = business.Message;
                }
            }
            catch (MutexException ex)
            {
                return ex.MutexMsg.MutexMessage();
            }
            catch (SessionException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                strMsg = ex.Message;
            }
            return strMsg;

        }

        /// <summary>
        /// 调用机构并发互斥接口，前端跳转检查，同时清除之前的占用信息。
        /// </summary>
        /// <param name="munCode">菜单编号</param>
        /// <param name="requestUrl">请求地址</param>
        /// <returns>错误信息</returns>
        [AjaxMethod]
        public string ReregMutex(string munCode, string requestUrl)
        {
            if (HttpContext.Current.Session["SSO_EsnCallerParam"] != null && HttpContext.Current.Session["SSO_IsAutoLogin"] != null && HttpContext.Current.Session["SSO_IsAutoLogin"].ToString() == "1")
            {
                EsnCallerParam param = HttpContext.Current.Session["SSO_EsnCallerParam"] as EsnCallerParam;
                if (!string.IsNullOrEmpty(param.AccountNum) && param.ActionType == MelriLinActionTypeEnum.GoPTNew && param.MenuCode == "DI25" && !string.IsNullOrEmpty(param.UserID))
                {
                    return "";
                }
            }
            if (!this.ClearMutexAsCloseTab(munCode, requestUrl))
            {
                return ResourceHelper.GetResourceValue("SysManage", "SysManage2156");
            }
            return GetMutexInfo(munCode, requestUrl);
        }

        /// <summary>
        /// 创建TAB页前检查页面前置条件
        /// </summary>
        /// <param name="requestUrl">请求地址</param>
        /// <param name="munCode">菜单编号</param>
        /// <returns>错误信息</returns>
        [AjaxMethod]
        public string CreatetabBeforeCheck(string requestUrl, string munCode)
        {
            string strMsg = string.Empty;
            //当单点登录sessionID为空时或单ess登录时，获取session
            UserInfo ctx = HttpContext.Current.Session["UserInfo"] as UserInfo;
            if (ctx == null)
                throw new SessionException();

            try
            {
                IPagePreConditionService service = ServiceFactory.getService(typeof(IPagePreConditionService)) as IPagePreConditionService;
                string[] code = new string[0];
                service.Validate(requestUrl, munCode, code);
            }
            catch (BusinessException business)
            {
                string resourceValue = ResourceHelper.GetResourceValue("SysManage", business.ErrorCode);
                if (!string.IsNullOrEmpty(resourceValue))
                {
                    strMsg = string.Format(resourceValue, ResourceHelper.GetResourceValue("SysManage", business.OperatingValue));
                }
                else
                {
                    strMsg = business.Message;
                }
            }
            catch (MutexException ex)
            {
                return ex.MutexMsg.MutexMessage();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return strMsg;

        }

        [AjaxMethod]
        public bool ClearMutexAsCloseTab(string mnuCode, string requestUrl)
        {
            //清除占用
            bool blnCallSucceed = true;
            try
            {
                //当单点登录sessionID为空时或单ess登录时，获取session
                UserInfo ctx = HttpContext.Current.Session["UserInfo"] as UserInfo;
                if (ctx == null)
                    throw new SessionException();

                List<string> functionCodes = new List<string>();
                IMutex MutexServ = ServiceFactory.getService(typeof(IMutex)) as IMutex;
                if (MutexServ != null)
                    functionCodes = MutexServ.GetFunctionCodes(mnuCode);

                if (functionCodes.Count == 0)
                {
                    functionCodes.Add(mnuCode);
                }
                else if (functionCodes[0] == "")
                {
                    functionCodes[0] = mnuCode;
                }

                MutexServ.ClearMutex(GetTaskIDByUrl(requestUrl));
            }
            catch (Exception x)
            {
                blnCallSucceed = false;
                throw x;
            }
            return blnCallSucceed;
        }

        /// <summary>
        /// 清除页面关闭或刷新时的相关占用信息
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public bool ClearMutexAsRefresh()
        {
            bool blnCallSucceed = true;
            try
            {
                UserInfo ctx = HttpContext.Current.Session["UserInfo"] as UserInfo;
                if (ctx != null)
                {
                    IMutex MutexServ = ServiceFactory.getService(typeof(IMutex)) as IMutex;
                    MutexServ.ClearApplyAsRefresh(HttpContext.Current.Session.SessionID);
                }
            }
            catch
            {
                blnCallSucceed = false;
            }

            return blnCallSucceed;
        }

        [AjaxMethod]
        public List<MenuView> GetTabs()
        {
            List<MenuView> tabList = new List<MenuView>();

            IPortalSet PortalSetServ = ServiceFactory.getService(typeof(IPortalSet)) as IPortalSet;
            var dInt = PortalSetServ.GetSystemIsShow();
            UserInfo ctx = HttpContext.Current.Session["UserInfo"] as UserInfo;
            //第一个tab--首页
            MenuView menu = new MenuView();
            menu.Code = null;
            menu.Text = "首页";
            if (dInt.Rows.Count == 1)
            {
                if (Convert.ToInt32(dInt.Rows[0][1]) == 1)
                {
                    menu.Url = string.Format("Portal/MainPortalNormal.htm?User={0}",ctx.UserID);
                }
                else if (Convert.ToInt32(dInt.Rows[0][1]) == 0)
                {
                    menu.Url = string.Format("Portal/MainPortalExpand.aspx?User={0}",ctx.UserID);
                }
                else
                {//第三代
                    menu.Url = string.Format("Portal/Idesktop/idesktop.aspx?User={0}",ctx.UserID);
                }
            }               
            else
                menu.Url = string.Format("Portal/MainPortalNormal.htm?User={0}",ctx.UserID);

            bool isNeedHideMenu = IsNeedHideMenu();
            if (!isNeedHideMenu)
            {
                tabList.Add(menu);
            }
            //初始化导航
            Ufida.T.EAP.Login.Account account = new Ufida.T.EAP.Login.Account();
            bool IsCheck = account.IsChecked();
            if (IsCheck && !isNeedHideMenu)
            {
                MenuView quickStart = new MenuView();
                quickStart.Code = "SYS0901";
                quickStart.Text = "初始化导航";
                quickStart.Url = "Portal/Init/InitNavigation.aspx";
                tabList.Add(quickStart);
            }

            if (HasActionType())
            {
                EsnCallerParam param = HttpContext.Current.Session["SSO_EsnCallerParam"] as EsnCallerParam;
                UserInfo user = HttpContext.Current.Session["UserInfo"] as UserInfo;
                IUserService ISrv = ServiceFactory.getService(typeof(IUserService)) as IUserService;
                MenuView externAppTab = new MenuView();
                if (param.ActionType == MelriLinActionTypeEnum.GoPTNew)
                {
                    UFTable tab = ISrv.GetUserMenu(user.UserID, AccountCharacterEnum.BusinessUser);
                    DataRow[] rows = tab.DataTable.Select("Code='" + (param.MenuCode ?? string.Empty).Replace("'", "''") + "'");
                    if (rows.Length == 0)
                    {
                        return tabList;
                    }
                    externAppTab.Code = param.MenuCode;
                    externAppTab.Text = rows[0]["Name"].ToString();
                    externAppTab.Url = rows[0]["RequestUrl"].ToString();
                    if (string.IsNullOrEmpty(param.VoucherID))
                    {
                        externAppTab.Url = externAppTab.Url.Replace("FromMenu", "FromEsn");
                    }
                    else
                    {                        
                        externAppTab.Url = externAppTab.Url.Replace("FromMenu", "FromSearch");
                        externAppTab.Url += "&ID=" + param.VoucherID;
                    }
                    if (param.MenuCode.ToUpper() == "DI25")
                    {
                        IEsn esnService = ServiceFactory.getService(typeof(IEsn)) as IEsn;
                        PartnerDTO pdto = esnService.FindPartnerByUserID(user.UserID);
                        if (pdto != null)
                        {
                            externAppTab.Url += "&idPartner=" + pdto.ID;
                        }
                    }
                    tabList.Add(externAppTab);
                }
                else if (param.ActionType == MelriLinActionTypeEnum.GoPTView)
                {                    
                    UFTable tab;                
                    if (string.Compare(param.ReportName, "SA_SaleOrderOverViewExecuteRpt", true) == 0)
                    {
                        externAppTab.Code = param.ReportName;
                        externAppTab.Text = "订单执行情况表";                      
                    }
                    else if (!string.IsNullOrEmpty(param.MenuCode))
                    {
                        tab = ISrv.GetUserMenu(user.UserID, AccountCharacterEnum.BusinessUser);
                        if (tab != null && tab.DataTable != null)
                        {
                            DataRow[] row = tab.DataTable.Select("Code='" + param.MenuCode.Replace("'", "''") + "'");
                            if (row.Length > 0)
                                externAppTab.Text = row[0]["Name"].ToString();
                        }
                    }
                    externAppTab.Url = "BAPView/ReportBasic.aspx?ReportName=" + param.ReportName + "&SolutionID=" + param.ReportSolutionID + "&VoucherID=" + param.VoucherID + "&SourceType=FromEsn";
                    tabList.Add(externAppTab);
                }
            }
            return tabList;
        }


        /// <summary>
        /// 根据code 获取权限
        /// </summary>
        /// <param name="Code">模块编号</param>
        /// <returns>True为有权限，False为没有权限</returns>
        [AjaxMethod]
        public bool GetPurviewByCode(string Code)
        {
            try
            {
                var PortalSetServ = ServiceFactory.getService(typeof(IPortalSet)) as IPortalSet;
                if (PortalSetServ == null)
                {
                    PortalSetServ = ServiceFactory.getService(typeof(IPortalSet)) as IPortalSet;
                }
                return PortalSetServ.CheckMenuVisibilityByCode(Code);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 是否有未读消息
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public bool HasUnReadMessage()
        {
            UserInfo userInfo = HttpContext.Current.Session["UserInfo"] as UserInfo;

            string strWhere = string.Format("EAP_MessageBox.[IsUnread]=1 and EAP_MessageBox.[Direction]=1 and EAP_MessageBox.[UserId]='{0}'", userInfo.UserID);
            Ufida.T.EAP.MessageCenter.Interface.IMessageCenterService MessageCenter = ServiceFactory.getService(typeof(Ufida.T.EAP.MessageCenter.Interface.IMessageCenterService)) as Ufida.T.EAP.MessageCenter.Interface.IMessageCenterService;
            int c = MessageCenter.GetMessageCount(strWhere);

            if (c == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        [AjaxMethod]
        public int GetUnReadMsgCount()
        {
            Ufida.T.EAP.MessageCenter.Interface.IMessageCenterService MessageCenter = ServiceFactory.getService(typeof(Ufida.T.EAP.MessageCenter.Interface.IMessageCenterService)) as Ufida.T.EAP.MessageCenter.Interface.IMessageCenterService;
            UserInfo user = HttpContext.Current.Session["UserInfo"] as UserInfo;
            string strWhere = string.Format("EAP_MessageBox.[IsUnread]=1 and EAP_MessageBox.[Direction]=1 and EAP_MessageBox.[UserId]='{0}'", user.UserID);
            return MessageCenter.GetMessageCount(strWhere);
        }

        /// <summary>
        /// 获取自动登录的URL
        /// </summary>
        /// <param name="fromApp">相关产品</param>
        /// <returns></returns>
        [AjaxMethod]
        public string SSOGetAutoLoginUrl(string fromApp)
        {
            LoginManager loginManager = new LoginManager();
            return loginManager.SSOGetAutoLoginUrl(fromApp);
        }

        [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
        public string GetLanmeriaPayUrl()
        {
            ExternalAccountBindingDTO dto = this.GetOriginalDTO();
            if (dto != null)
            {
                string url = "https://merchant.pay-portal.example/merqryaction.do?action=toPostProfitPage";
                url = url + "&merchantId=" + dto.Account;
                url = url + "&merPasswd=" + this.GettMD5(dto.Password);
                return url;
            }
            return "http://merchant.pay-portal.example/login.jsp";
        }

        /// <summary>
        /// 获取重置默认支持网址的参数
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public string GetSupportUrlParams()
        {
            IDogWrapper PortalSetDogIDServ = ServiceFactory.getService(typeof(IDogWrapper)) as IDogWrapper;
            var dtDogSvrDue = PortalSetDogIDServ.MyServiceTime(); //过期时间
            var intDogSvrType = PortalSetDogIDServ.MyServiceType(); //服务类型
            //ED=过期日期；V=版本号；T=ESV程度（01，标准版，02专业版，03集团版）
            return string.Format("ED={0}|V={1}|T={2}", dtDogSvrDue == DateTime.MaxValue ? string.Empty : dtDogSvrDue.ToString("yyyy-MM-dd"),
                "11.600.000.0000", intDogSvrType > 0 ? intDogSvrType.ToString() : string.Empty);
        }

        private string GettMD5(string s)
        {
            MD5 md5 = MD5.Create();
            byte[] bytes = Encoding.UTF8.GetBytes(s);
            byte[] hashedDataBytes = md5.ComputeHash(bytes, 0, bytes.Length);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hashedDataBytes.Length; i++)
            {
                sb.AppendFormat("{0:x2}", hashedDataBytes[i]); //X大写，x小写
            }
            return sb.ToString();
        }

        private string GetTaskIDByUrl(string url)
        {
            if (url.LastIndexOf('?') == -1)
            {
                return null;
            }
            NameValueCollection paragram = System.Web.HttpUtility.ParseQueryString(url.Substring(url.LastIndexOf('?')));
            if (paragram != null)
            {
                return paragram["taskid"];
            }
            throw new Exception("TaskID 不存在!");
        }

        #region 获取原始DTO

        /// <summary>
        /// 获取原始DTO
        /// </summary>
        /// <returns></returns>
        private ExternalAccountBindingDTO GetOriginalDTO()
        {
            IExternalAccount ServiceSvc = ServiceFactory.getService(typeof(IExternalAccount)) as IExternalAccount;
            string lanmeriaPay = "lanmeriaPay";
            List<ExternalAccountBindingDTO> list = ServiceSvc.GetAccountBindingBySource(lanmeriaPay);
            if (list == null || list.Count == 0)
            {
                return null;
            }
            return list[0];
        }
        #endregion
        /// <summary>
        /// 获取登陆的Esn Url地址
        /// </summary>
        /// <returns></returns>
        private string GetLoginEnsUrl()
        {
            string strFromApp = "PAAS";
            if (!string.IsNullOrEmpty(strFromApp))
            {
                return this.SSOGetAutoLoginUrl(strFromApp);
            }
            return "";
        }

        private bool HasActionType()
        {
            if (HttpContext.Current.Session["SSO_EsnCallerParam"] == null)
            {
                return false;
            }
            EsnCallerParam param = HttpContext.Current.Session["SSO_EsnCallerParam"] as EsnCallerParam;
            return param.ActionType != MelriLinActionTypeEnum.NoCall;
        }


        /// <summary>
        /// 初始化菜单List
        /// </summary>
        /// <returns>List<MenuInfo>菜单</returns>
        private List<MenuView> InitMenu(UserInfo ctx)
        {
            IUserService IU = ServiceFactory.getService(typeof(IUserService)) as IUserService;
            IDogWrapper PortalSetDogIDServ = ServiceFactory.getService(typeof(IDogWrapper)) as IDogWrapper;
            List<MenuView> rootItem = new List<MenuView>();

            ufData = IU.GetUserMenu(ctx.UserID, AccountCharacterEnum.BusinessUser);

            if (ufData.DataTable != null)
            {
                string filterExpression = "SupMenuID='' or SupMenuID is null";
                string sortExpression = "Order ASC";
                string dogId = PortalSetDogIDServ.GetMyDogIDString();

                DataRow[] rows = ufData.DataTable.Select(filterExpression, sortExpression);
                foreach (DataRow row in rows)
                {
                    MenuView item = new MenuView();
                    item.Text = Convert.ToString(row["Name"]);
                    item.Url = Convert.ToString(row["RequestUrl"]);
                    item.Code = Convert.ToString(row["Code"]);
                    item.AccessKey = Convert.ToString(row["ShortCut"]);
                    rootItem.Add(item);
                    CreateMenuItems(item, Convert.ToString(row["Code"]), dogId);
                }
                if (ufAData != null)
                {
                    ufAData.Clear();
                    ufAData = null;
                }
            }
            return rootItem;
        }

        /// <summary>
        /// 创建菜单分支
        /// </summary>
        /// <param name="Item">当前菜单项</param>
        /// <param name="supMenu">上级菜单编号</param>
        private bool CreateMenuItems(MenuView Item, string supMenu, string dogId)
        {
            bool blnCallSucceed = true;
            DataRow[] rows;
            // 创建Filter表达式的字符串。
            string filterExpression = "SupMenuID='" + supMenu + "'";
            string sortExpression = "Order ASC";
            if (ufData != null)
            {
                rows = ufData.DataTable.Select(filterExpression, sortExpression);
            }
            else
            {
                rows = ufAData.DataTable.Select(filterExpression, sortExpression);
            }
            foreach (DataRow row in rows)
            {
                MenuView itemNode = new MenuView();
                if (Convert.ToInt16(row["IsItemGroup"]) == 0)
                {
                    itemNode.Text = Convert.ToString(row["Name"]);
                    itemNode.Url = Convert.ToString(row["RequestUrl"]);
                    itemNode.Code = Convert.ToString(row["Code"]);
                    itemNode.AccessKey = Convert.ToString(row["ShortCut"]);
                    if (string.Compare("ChanService", itemNode.Code, true) == 0)
                    {//助手
                        itemNode.Url = string.Format("http://chat.support-portal.example:9098/view/user/enduser.jsp?producttype=melrilin&barcode={0}&copaccount=&coppword=", dogId);
                    }
                    if (string.Compare("ESN01", itemNode.Code, true) == 0)
                    {//服务平台ESN
                        itemNode.Url = GetLoginEnsUrl();
                    }
                    if (string.Compare("LanmeriaPay02", itemNode.Code, true) == 0)
                    {//支付
                        itemNode.Url = "https://pay.pay-portal.example/cjzf/login.jsp";
                    }
                }
                else
                {
                    itemNode.Code = Convert.ToString(row["Code"]);
                    itemNode.IsSeparator = true;
                }
                Item.Items.Add(itemNode);
                //如果不是末级菜单
                if (Convert.ToInt16(row["EndGrade"]) != 1)
                {
                    blnCallSucceed = CreateMenuItems(itemNode, Convert.ToString(row["Code"]), dogId);
                }
            }
            return blnCallSucceed;
        }



    }
}
