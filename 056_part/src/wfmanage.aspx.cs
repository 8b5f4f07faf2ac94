/*
 * Serves the workflow solution editor for one business document code (bizCode). On first load it
 * fetches the solution XML, filling an empty SearchName from the web config's subsystem and module
 * entries, and embeds it for client script. AjaxPro methods then let the client save the XML,
 * check in-process and unhandled tasks, and validate approver IDs against active users. Search
 * plans are snapshotted into the WFSessionMsg session cache with CacheSearchPlan before editing.
 * RecoverSearchPlan or RecoverAllDefaultSearchPlan write them back, and SaveWFXML or
 * RecoverAllDefaultSearchPlan clears the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Ufida.T.EAP.Aop;
using System.Xml;
using System.Web;
using Ufida.T.BAP.Web.Config;
using Ufida.T.EAP.WF.Interface;
using System.Data;
using System.Web.Profile;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.QueryExt.DTO;

public class WFManage : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        protected HiddenField hidBizCode;
        /// <summary>
        /// Holds "true" or "false", the lowercased result of CheckHasInProcess, for client script
        /// to read.
        /// </summary>
        protected HiddenField hidInProcessFlag;
        protected HtmlForm form1;

        protected DefaultProfile Profile
        {
            get
            {
                return (DefaultProfile)this.Context.Profile;
            }
        }

        protected HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Disables caching and buffering so each visit fetches the current solution instead of
            // a stored page.
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            this.Page.Response.Buffer = false;
            Response.Cache.SetNoStore();
            Response.Expires = 0;

            // Registers this page's AjaxMethod members so the browser can call them directly.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(WFManage));

            if (!IsPostBack)
            {
                String bizCode = this.Request.QueryString["bizCode"];

                if (string.IsNullOrEmpty(bizCode))
                {
                    // Missing or empty bizCode aborts the page with an exception.
                    throw new Exception("页面没有传参数bizCode");
                }
                hidBizCode.Value = bizCode;
                hidInProcessFlag.Value = this.CheckHasInProcess(bizCode).ToString().ToLower();

                //JS初始化是会用到此参数
                String xml = GetWFXMLByBizCode(bizCode).Replace("'", "&#39;");
                // Apostrophes become the character reference &#39;, then the text is
                // JavaScript-encoded and wrapped in single quotes. This declares a one-element
                // client array named xmlStr, which client initialisation reads.
                this.Page.ClientScript.RegisterArrayDeclaration("xmlStr", "'" + HttpUtility.JavaScriptStringEncode(xml) + "'");
            }
        }

        /// <summary>
        /// 通过BizCode获取审批流方案
        /// </summary>
        /// <param name="bizCode"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public string GetWFXMLByBizCode(string bizCode)
        {
            IWFSolutionService service = ServiceFactory.getService(typeof(IWFSolutionService)) as IWFSolutionService;
            string wfXML = service.GetWFSolutionXMLByBizCode(bizCode);

            #region 解决UAP平台bug菜单配置为空问题，将搜索名称SearchName赋值
            // A plain text match decides whether to parse. When no empty SearchName attribute
            // appears, the service XML is returned unchanged.
            if (wfXML.Contains("SearchName=\"\""))
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities.
                doc.XmlResolver = null;
                doc.LoadXml(wfXML);
                XmlElement root = doc.DocumentElement;
                // Only the first Base element is read and patched. It must carry both ModuleName
                // and SearchName attributes, or the attribute access throws.
                XmlNode node = root.GetElementsByTagName("Base")[0];
                string moduleName = node.Attributes["ModuleName"].Value;

                #region 通过 模块及BizCode，查找Config节点
                string searchName = GetSearchName(moduleName, bizCode);

                node.Attributes["SearchName"].Value = searchName;

                //获取XML
                return doc.OuterXml;
                #endregion
            }
            return wfXML;
            #endregion
        }

        /// <summary>
        /// 获取搜索名
        /// </summary>
        /// <param name="moduleName"></param>
        /// <param name="bizCode"></param>
        private string GetSearchName(string moduleName, string bizCode)
        {
            string targetModuleName = moduleName;
            string targetBizCode = bizCode;

            #region 判断是否是生产订单
            // For these two codes the config lookup uses a fixed module name, compared
            // case-insensitively, instead of the one in the XML. For example, bizCode "mp01"
            // searches under "MP" whatever ModuleName says.
            if (string.Compare(bizCode, "DI15",true) == 0)
            {
                targetModuleName = "DI";
            }
            else if (string.Compare(bizCode, "MP01",true) == 0)
            {
                targetModuleName = "MP";
            }
            #endregion

            #region 从Config配置文件中取出Search
            String searchName = "";
            SubsystemsSection subsystemSection = WebConfig.GetSubsystemSection(targetModuleName);

            //平台模块大小写与配置文件不符，此处解决此问题
            //应原则：配置文件中模块名配置不符合标准时，但是TaxImport模块配置最标准
            if (subsystemSection == null)
            {
                // Retries with the lowercased module name, so "TaxImport" is also tried as
                // "taximport". If both lookups fail, the null section makes the next line throw.
                targetModuleName = targetModuleName.ToLower();
                subsystemSection = WebConfig.GetSubsystemSection(targetModuleName);
            }

            SubsystemElement subSystem = subsystemSection.Subsystems[targetModuleName];

            //平台模块大小写与配置文件不符，此处解决此问题
            if (subSystem == null)
            {
                targetModuleName = targetModuleName.ToLower();
                subSystem = subsystemSection.Subsystems[targetModuleName];
            }

            // Modules are looked up by bizCode first and then by its lowercased form. A null after
            // both tries makes the controller loop throw.
            ModuleElement module = subSystem.Modules[targetBizCode];

            //B2B方案配置发现配置文件里的模块是taxImport,
            //但是进入审批多流配置的是TAXIMPORT,所有这定防止TAXIMPORT变taximport
            //后来考虑是业务逻辑问题，故此赋值永远小写
            if (module == null)
            {
                targetBizCode = bizCode.ToLower();
                module = subSystem.Modules[bizCode.ToLower()];
            }


            // The first controller whose ViewName equals "voucherSearchView", ignoring case,
            // supplies its "searchname" property. If none matches, the result stays an empty
            // string.
            foreach (ControllerElement controller in module.Controllers)
            {
                String viewName = controller.ViewName;

                //取jc查询的搜索名searchname = "transferqry","collectionqry"
                //面向OP的查询searchName="collect.collectionqry"
                if (string.Compare(viewName, "voucherSearchView", true) == 0)
                {
                    searchName = controller.ControllerProperties["searchname"].Value;
                    break;
                }
            }
            #endregion

            return searchName;
        }


        /// <summary>
        /// 按照业务单据编码BizCode保存审批流方案
        /// </summary>
        /// <param name="bizCode">审批单据编码</param>
        /// <param name="xml">审批流方案xml</param>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public bool SaveWFXML(string bizCode, string xml)
        {
            WFSessionMsg sessionMsg = new WFSessionMsg();
            // Both session caches are cleared before saving, so previously cached search plans can
            // no longer be recovered after a save.
            sessionMsg.ClearSession();

            IWFSolutionService service = ServiceFactory.getService(typeof(IWFSolutionService)) as IWFSolutionService;
            service.SaveWFSolution(bizCode, xml);

            IWFAuditService iaudit = ServiceFactory.getService(typeof(IWFAuditService)) as IWFAuditService;
            // The return value tells the client whether unhandled tasks still exist for this
            // bizCode after the save.
            return iaudit.CheckHasUnHandledWFTasksByBizCode(bizCode);
        }

        /// <summary>
        ///  取得审批引擎中的条件说明
        /// </summary>
        /// <param name="planID"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public String GetConditionDescription(string planID)
        {
            IWFAuditService service = ServiceFactory.getService(typeof(IWFAuditService)) as IWFAuditService;
            return service.GetConditionDescription(planID);
        }

        /// <summary>
        /// 检查是否存在进程中的审批记录
        /// </summary>
        [AjaxPro.AjaxMethod]
        public bool CheckHasInProcess(string bizCode)
        {
            IWFAuditService iWFAudit = ServiceFactory.getService(typeof(IWFAuditService)) as IWFAuditService;
            // Also used by Page_Load to set hidInProcessFlag.
            return iWFAudit.CheckHasInProcess(bizCode);
        }

        private List<string> GetOriginalUserIDList()
        {
            IUserService ser = (IUserService)ServiceFactory.getService(typeof(IUserService));
            DataTable dtUserByPrjCode = ser.ConstructUserMenu().DataTable;

            List<string> userIDList = new List<string>();
            // Keeps rows whose Category is null or "user" and whose isStop is null or anything
            // other than "true", both compared case-insensitively. This drops other categories and
            // stopped users.
            foreach (DataRow dr in dtUserByPrjCode.Rows)
            {
                //过滤机构、角色、停用的用户
                if ((dr["Category"] == DBNull.Value || string.Compare(dr["Category"].ToString(), "user", true) == 0))
                {
                    if (dr["isStop"] == DBNull.Value || string.Compare(dr["isStop"].ToString(), "true", true) != 0)
                    {
                        // IDs are lowercased so callers can compare them without regard to case.
                        userIDList.Add(dr["ID"].ToString().ToLower());
                    }
                }
            }

            return userIDList;
        }

        /// <summary>
        /// 判断方案中审批人是否存在，存在返回空，不存在返回审批人
        /// </summary>
        /// <param name="userIDArr"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public List<string> CheckHasAuditUsers(string[] userIDArr)
        {
            List<string> auditUserNameArr = new List<string>();
            // Null or empty input returns an empty list without querying the user service.
            if (userIDArr == null || userIDArr.Length == 0)
            {
                return auditUserNameArr;
            }

            List<string> list = this.GetOriginalUserIDList();
            foreach (string userID in userIDArr)
            {
                // Returns the IDs that have no matching active user, each in its original casing.
                // For example, ["A1","b2"] checked against active IDs ["a1"] yields ["b2"].
                if (!list.Contains(userID.ToLower()) && !auditUserNameArr.Contains(userID.ToLower()))
                {
                    auditUserNameArr.Add(userID);
                }
            }

            return auditUserNameArr;
        }

        /// <summary>
        /// 清空所有未处理的流程记录记录
        /// </summary>
        /// <param name="bizCode"></param>
        [AjaxPro.AjaxMethod]
        public bool ClearUnHandledTaskAndSubmitLogs(string bizCode)
        {
            IWFAuditService iWFAudit = ServiceFactory.getService(typeof(IWFAuditService)) as IWFAuditService;
            return iWFAudit.ClearUnHandledTaskAndSubmitLogs(bizCode);
        }

        /// <summary>
        /// 恢复搜索计划
        /// </summary>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public void RecoverSearchPlan(string planID)
        {
            if (string.IsNullOrEmpty(planID))
            {
                return;
            }
            WFSessionMsg sessionMsg = new WFSessionMsg();
            // Reads the session copy cached by CacheSearchPlan. If nothing was cached for this ID,
            // nothing is written back.
            SearchPlanInfo info = sessionMsg.GetSearchPlan(planID);
            if (info != null)
            {
                this.UpdateSearchPlan(info);
            }
        }

        /// <summary>
        /// 恢复缓存中的所有默认搜索计划
        /// </summary>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public void RecoverAllDefaultSearchPlan()
        {
            WFSessionMsg sessionMsg = new WFSessionMsg();
            // Each default is the first copy cached for its plan, so this restores plans to their
            // state before the first edit in this session.
            List<SearchPlanInfo> list = sessionMsg.GetCachedDefaultSearchPlans();
            foreach (SearchPlanInfo searchPlanInfo in list)
            {
                this.UpdateSearchPlan(searchPlanInfo);
            }

            // Clears both caches after the restore, so a second call finds nothing to restore.
            sessionMsg.ClearSession();
        }

        private void UpdateSearchPlan(SearchPlanInfo searchPlan)
        {
            ISearchService service = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
            // Writes the plan back through the search service, with false as the second argument.
            service.UpdateSearchPlanInfo(searchPlan, false);
        }

        /// <summary>
        /// 获取搜索计划
        /// </summary>
        /// <param name="planID"></param>
        /// <returns></returns>
        private SearchPlanInfo GetSearchPlan(string planID)
        {
            ISearchService service = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
            return service.GetSearchPlanInfoByID(planID);
        } 

        /// <summary>
        /// 将未保存在SQL中的搜索计划缓存到Session
        /// </summary>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public void CacheSearchPlan(string planID)
        {
            if (string.IsNullOrEmpty(planID))
            {
                return;
            }
            // Reads the current plan from the search service. An unknown ID yields no cache entry.
            SearchPlanInfo info = this.GetSearchPlan(planID);
            if (info != null)
            {
                WFSessionMsg sessionMsg = new WFSessionMsg();
                sessionMsg.AddSearchPlan(info);
                // AddSearchPlan replaces the latest copy every time, while AddDefaultSearchPlan
                // stores only the first copy of each plan. Calling this on each edit therefore
                // keeps both the original and the newest version.
                sessionMsg.AddDefaultSearchPlan(info);
            }
        }

        /// <summary>
        /// 将新保存在Session的搜索计划里面的搜索计划删除
        /// </summary>
        [AjaxPro.AjaxMethod]
        public void RemoveSearchPlan(string planID)
        {
            if (string.IsNullOrEmpty(planID))
            {
                return;
            }

            ISearchService service = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
            // Deletes the plan through the search service only. Session caches are not touched,
            // and this method does not request read-write session state.
            service.DeleteSearchPlanInfo(planID);
        }

    }
