/*
 * Serves the store list page: it builds the filter text for the store grid from the
 * marketing-organisation tree, the search panel and account options, then passes it to the base
 * list controller. InitAjaxProcess and InitSearchSql fill the inherited SearchSql, AjaxClickEvent
 * turns a tree click into a filter, and every query ends in FindPage. FindPage adds fixed
 * detail-row and store-type conditions and rewrites detail-field conditions into subqueries on the
 * store detail tables, using GetSettleStyleSql, GetShiftSql and Search_string. GetData, Delete,
 * RootName, FunctionCode and Visible supply the organisation tree through ITree, and GetData
 * limits the child nodes using GetCurrentMarketingOrganID.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using AjaxPro;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Data;
using Ufida.T.AA.Interface;
using Ufida.T.AA.Interface.UserDefineArticle;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege;
using Ufida.T.EAP.QueryExt.Interface;


namespace Ufida.T.AA.DR.LANVAVIA
{
    [ClientObject("Ufida.T.AA.DR.Client.StoreList")]
    public class StoreList : BaseInfoListController<IStore, StoreDTO>, ITree
    {
        IEnumService iEnumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
        /// <summary>
        /// Resolved once per instance and read by Visible; Init and CashierCheckAccountWay each
        /// resolve their own local copy of the same service.
        /// </summary>
        Ufida.T.SM.AccountOption.Interface.IAccountOptionService accInfoService = ServiceFactory.getService(typeof(Ufida.T.SM.AccountOption.Interface.IAccountOptionService)) as Ufida.T.SM.AccountOption.Interface.IAccountOptionService;

        /// <summary>
        /// Sets SearchSql from the Ajax payload in three cases: a root search not caused by a node
        /// click uses the saved advanced search; a node value gives an enabled-only filter,
        /// narrowed to that organisation's descendants when it is not root; a search with no node
        /// value uses the advanced search again.
        /// </summary>
        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
            if (data.ContainsKey("NodeValue"))
            {
                string strNodeValue = data["NodeValue"].ToString();
                if (strNodeValue == "root" && data.ContainsKey("Action") && data["Action"].ToString().ToLower() == "search" && data.ContainsKey("ClickNode") && data["ClickNode"].ToString().ToLower() == "false")
                {
                    base.SearchSql = Ufida.T.BAP.Web.Manager.SearchControlManager.GetSeachSql("StoreList", Ufida.T.EAP.QueryExt.DTO.SearchStyle.Advanced);
                    // Rewrites the disabled-only condition into an always-true term, so the
                    // disabled flag no longer narrows the advanced search result.
                    base.SearchSql = SearchSql.Replace("StoreDTO.Disabled='1'", "1=1");
                }
                else
                {
                    // Single quotes in the node value are doubled before it is embedded in the
                    // literal, so a node value of a'b becomes 'a''b'.
                    base.SearchSql = strNodeValue == "root"
                                     ? " 1=1  and StoreDTO.Disabled = 0 "
                                     : "StoreDTO.IdmarketingOrgan in (SELECT idson FROM AA_ParentMarketingOrgan WHERE idparent='" + strNodeValue.Replace("'", "''") + "') and StoreDTO.Disabled = 0 ";
                    base.SearchSql += base.OrderSql;
                }
            }
            else if (data.ContainsKey("Action") && data["Action"].ToString().ToLower() == "search")
            {
                base.SearchSql = Ufida.T.BAP.Web.Manager.SearchControlManager.GetSeachSql("StoreList", Ufida.T.EAP.QueryExt.DTO.SearchStyle.Advanced);
                base.SearchSql = SearchSql.Replace("StoreDTO.Disabled='1'", "1=1");
            }
        }

        /// <summary>
        /// A SearchSql shorter than 6 characters is treated as empty; for example null, "" or " 1=1
        /// " (5 characters) are all replaced by the enabled-only filter.
        /// </summary>
        protected override void InitSearchSql()
        {
            if (base.GetQueryString("SearchStyle") == "Advanced" || base.Action == "Export")
            {
                base.SearchSql = Ufida.T.BAP.Web.Manager.SearchControlManager.GetSeachSql("StoreList", Ufida.T.EAP.QueryExt.DTO.SearchStyle.Advanced);
                base.SearchSql = SearchSql.Replace("StoreDTO.Disabled='1'", "1=1");
            }
            if (base.SearchSql == null || base.SearchSql.Length < 6)
            {
                base.SearchSql = " StoreDTO.Disabled = 0 ";
            }

        }

        /// <summary>
        /// Runs only when the App_lanmeria_SmartReplenish option is exactly "1"; it then shows or
        /// hides the BranchDistributionWay column and search condition, depending on whether the
        /// current user's marketing organisation is the fixed ID below.
        /// </summary>
        protected override void Init(ControllerContext context)
        {
            base.Init(context);
            Ufida.T.SM.AccountOption.Interface.IAccountOptionService accInfoService = ServiceFactory.getService(typeof(Ufida.T.SM.AccountOption.Interface.IAccountOptionService)) as Ufida.T.SM.AccountOption.Interface.IAccountOptionService;
            Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accFranchise = accInfoService.GetAccountInfo("APP", "App_lanmeria_SmartReplenish");
            bool blValue = false;
            if (accFranchise.Value == "1")
            {
                blValue = true;
            }
            if (blValue)
            {
                IColumnSetService imp = ServiceFactory.getService(typeof(IColumnSetService)) as IColumnSetService;
                IUserService user = (IUserService)ServiceFactory.getService(typeof(IUserService));
                var serv = ServiceFactory.getService();
                Ufida.T.EAP.Privilege.UserDTO userDTO = user.GetCurrentUser();
                ISearchService IS = ServiceFactory.getService(typeof(ISearchService)) as ISearchService; 
                //智能补充销售门店权限控制
                if (userDTO.IdMarketingOrgan.ToString().Equals("4AD74463-E871-4DC1-BEB0-6E6EAA0A6386", StringComparison.InvariantCultureIgnoreCase))
                {
                    var isvisiable = true;
                    imp.SetColumnSetFieldSystemValue("StoreDTO", "BranchDistributionWay.Name", !isvisiable);
                    IS.SetConditionFieldVisibility("StoreList", "StoreDTO.BranchDistributionWay.ID", isvisiable);
                }
                else
                {
                    var isvisiable = false;
                    imp.SetColumnSetFieldSystemValue("StoreDTO", "BranchDistributionWay.Name", !isvisiable);
                    IS.SetConditionFieldVisibility("StoreList", "StoreDTO.BranchDistributionWay.ID", isvisiable);
                }
            }
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            base.AddJsFile("BaseInfo/DR/Js/AADR-resx.js");
            base.AddJsFile("BaseInfo/DR/Store/Js/StoreList.js");
        }

        public string AddUrl
        {
            get
            {
                // Opens the base-info card for StoreDTO, used for adding a store.
                return "BAPView/BaseInfoCard.aspx?sysId=AADR&mId=sys0820c&pId=baseInfoCardView&articleName=StoreDTO";
            }
        }

        /// <summary>
        /// Returns false only when the RE/CashierCheckAccount option equals the fixed ID, ignoring
        /// case; any other value, including null, returns true.
        /// </summary>
        [AjaxMethod]
        public bool CashierCheckAccountWay()
        {
            Ufida.T.SM.AccountOption.Interface.IAccountOptionService accInfoService = ServiceFactory.getService(typeof(Ufida.T.SM.AccountOption.Interface.IAccountOptionService)) as Ufida.T.SM.AccountOption.Interface.IAccountOptionService;
            Ufida.T.SM.AccountInfo.DTO.AccInformationDTO cashierCheckAccount = accInfoService.GetAccountInfo("RE", "CashierCheckAccount");
            if (string.Compare(cashierCheckAccount.Value, "940C7764-5762-45D1-9751-54F08EC463DB", true) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Every page query goes through here. The prefix joins each POS, settle-style, cash-shield
        /// and shift detail to at most one row, the one returned by its top 1 subquery, or to
        /// stores that have no such row. The prefix also limits rows to the Store and
        /// SpecialCounter types, and the caller's condition is then rewritten and appended after
        /// it.
        /// </summary>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            string ToNullsql = " ( ( [POSDetails].ID in (select top 1 id from [AA_DR_Store_POS] as pos where pos.idStoreDTO = StoreDTO.ID) or  (select  top 1 id from [AA_DR_Store_POS] as pos where pos.idStoreDTO = StoreDTO.ID) is null ) and  ( [SettleStyleDetails].ID in (select top 1 id from [AA_DR_Store_SettleStyle] as settlestyle where settlestyle.idStoreDTO = StoreDTO.ID) or  (select  top 1 id  from [AA_DR_Store_SettleStyle] as settlestyle where settlestyle.idStoreDTO = StoreDTO.ID) is null ) and  ( [CashShieldDetails].ID in (select top 1 id from [AA_DR_Store_CashShield] as cashshield where cashshield.idStoreDTO = StoreDTO.ID) or  (select  top 1 id  from [AA_DR_Store_CashShield] as cashshield where cashshield.idStoreDTO = StoreDTO.ID) is null ) and  ( [ShiftDetails].ID in (select top 1 id from [AA_DR_Store_Shift] as shift where shift.idStoreDTO = StoreDTO.ID) or  (select  top 1 id  from [AA_DR_Store_Shift] as shift where shift.idStoreDTO = StoreDTO.ID) is null ) ) ";
            ToNullsql += " and storetype in ('" + StoreType.Store + "','" + StoreType.SpecialCounter + "') ";
            if (whereOql != "")
            {
                // The joining " and " is added only for a non-empty condition, so an empty
                // whereOql leaves just the prefix.
                ToNullsql += " and ";
                whereOql = whereOql.Replace("StoreDTO.Disabled='1'", "1=1");
                // Because the prefix keeps a single POS row per store, a like test on a POS column
                // would check only that row. The rewrite tests every POS row instead; for example
                // (StoreDTO.POSDetails.Code like '%A1%' ESCAPE '/') becomes
                // (StoreDTO.POSDetails.idStoreDTO in (select distinct idStoreDTO from
                // AA_DR_Store_POS where Code like '%A1%' ESCAPE '/')).
                whereOql = Regex.Replace(whereOql, @"\(StoreDTO.POSDetails.([\w]+) like '%([^%]*)%' ESCAPE '/'\)", delegate(Match match)
                {
                    return string.Format("(StoreDTO.POSDetails.idStoreDTO in (select distinct idStoreDTO from AA_DR_Store_POS where {0} like '%{1}%' ESCAPE '/'))", match.Groups[1].Value, match.Groups[2].Value);
                });
                whereOql = Regex.Replace(whereOql, @"\(StoreDTO.SettleStyleDetails.BankAccount.Currency.ExchangeRate like '%([^%]*)%' ESCAPE '/'\)", delegate(Match match)
                {
                    return string.Format("(StoreDTO.SettleStyleDetails.idStoreDTO in (select distinct idStoreDTO from AA_DR_Store_SettleStyle where StoreDTO.SettleStyleDetails.BankAccount.Currency.ExchangeRate like '%{0}%' ESCAPE '/'))", match.Groups[1].Value);
                });
                // The settle-style and shift ID conditions are handled by exact text replacement,
                // after the like patterns above have already been rewritten.
                GetSettleStyleSql(ref whereOql);
                whereOql = Regex.Replace(whereOql, @"\(StoreDTO.ShiftDetails.([\w]+) like '%([^%]*)%' ESCAPE '/'\)", delegate(Match match)
                {
                    return string.Format("(StoreDTO.ShiftDetails.idStoreDTO in (select distinct idStoreDTO from AA_DR_Store_Shift where {0} like '%{1}%' ESCAPE '/'))", match.Groups[1].Value, match.Groups[2].Value);
                });
                GetShiftSql(ref whereOql);
            }
            whereOql = ToNullsql + whereOql;
            // A default order by store code is appended only when the text has no "order by" in
            // any case, so an order clause supplied by the caller is kept.
            if (whereOql.IndexOf("order by", StringComparison.CurrentCultureIgnoreCase) == -1)
            {
                whereOql = whereOql + " order by StoreDTO.Code asc";
            }
            return base.FindPage(selectedFields, whereOql);
        }

        /// <summary>
        /// The PageIndex, PageSize and nodeId keys must be present, because the dictionary indexer
        /// throws on a missing key. A null or root node lists every enabled store; any other node
        /// lists the enabled stores under that organisation.
        /// </summary>
        public ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {
            ResponseData rd = new ResponseData();
            this.PageIndex = Convert.ToInt32(data["PageIndex"]);
            this.PageSize = Convert.ToInt32(data["PageSize"]);
            this.UpdatePageSize();

            string parentid;
            if (data["nodeId"] == null)
            {
                parentid = " StoreDTO.Disabled = 0 ";
            }
            else
            {
                if (data["nodeId"].ToString() == "root")
                {
                    parentid = " StoreDTO.Disabled = 0 ";
                }
                else
                {
                    parentid = "StoreDTO.IdmarketingOrgan in (SELECT idson FROM AA_ParentMarketingOrgan WHERE idparent='" + data["nodeId"].ToString().Replace("'", "''") +"') and StoreDTO.Disabled = 0 " ;
                }
            }

            if (data.ContainsKey("searchStyle"))
            {
                if (data["searchStyle"].ToString() != "Advanced")
                {
                    parentid += " AND StoreDTO.Disabled='0' ";
                }
                else
                {
                    // This calls the base InitSearchSql, not the override in this class, so the
                    // override's advanced-search and short-text fallback steps are skipped here.
                    base.InitSearchSql();
                    parentid +=" and "+base.SearchSql;
                }
            }

            // Despite its name, this variable holds the column-set field list, and it is passed to
            // FindPage as selectedFields.
            string whereOql = ColumnSetHelp.GetSelectFieldsByColumnSet("StoreDTO", "StoreDTO", base.BusinessCode);
            UFTable table = this.FindPage(whereOql, parentid);

            rd.Data = table;

            return rd;
        }

        /// <summary>
        /// Root is never deleted. Any other value is loaded as a MarketingOrganDTO by ID and
        /// deleted through the user-define article service; level is not consulted.
        /// </summary>
        public void Delete(Object value, int level)
        {
            if (value.ToString() == "root")
            {
                return;
            }
            IUserDefineArticleService svr = ServiceFactory.getService(typeof(IUserDefineArticleService)) as IUserDefineArticleService;
            Ufida.T.AA.DTO.UserDefineArticle.UserDefineArticleDTO ued = svr.GetInstanceById("MarketingOrganDTO", value) as Ufida.T.AA.DTO.UserDefineArticle.UserDefineArticleDTO;
            svr.Delete("MarketingOrganDTO", ued);
        }


        public string FunctionCode
        {
            get { return "AA1000"; }
        }

        /// <summary>
        /// Root returns the enabled top-level organisations. Any other node returns its enabled
        /// children, and unless the user's organisation is the fixed ID, only the child whose id
        /// equals the user's own. Rows are ordered by code and shown as "Code Name"; IsEndNode = 1
        /// marks a leaf. A null or empty table yields an empty list.
        /// </summary>
        public IList<T.BAP.Web.Base.TreeNodeInfo> GetData(Object value, int level)
        {
            string whereoql = string.Empty;
            string userMarketingOrganId = GetCurrentMarketingOrganID();

            IMarketingOrganService im = ServiceFactory.getService(typeof(IMarketingOrganService)) as IMarketingOrganService;

            if (value.ToString().ToLower().Equals("root"))
            {
                whereoql = string.Format("MarketingOrganDTO.disabled<>1"
                                            + " and MarketingOrganDTO.idparent is null"
                                            + " order by MarketingOrganDTO.Code");
            }
            else
            {
                whereoql = string.Format("MarketingOrganDTO.disabled<>1"
                                            + " and {0}" //子组织
                                            + " order by MarketingOrganDTO.Code",
                                            "MarketingOrganDTO.idparent='" + value.ToString().Replace("'", "''") + "'" + (userMarketingOrganId.ToUpper() == "4AD74463-E871-4DC1-BEB0-6E6EAA0A6386" ? "" : " and MarketingOrganDTO.id='" + userMarketingOrganId + "'"));

            }

            UFTable dt = im.FindTable("IsEndNode,ID,Name,Code", whereoql);
            IList<Ufida.T.BAP.Web.Base.TreeNodeInfo> list = new List<T.BAP.Web.Base.TreeNodeInfo>();
            if (dt != null && dt.Count > 0)
                for (int i = 0; i < dt.Count; i++)
                {
                    Ufida.T.BAP.Web.Base.TreeNodeInfo nodes = new Ufida.T.BAP.Web.Base.TreeNodeInfo()
                    {
                        IsLeaf = Convert.ToInt32(dt[i]["IsEndNode"]) == 1,
                        Text = string.Format("{0} {1}", dt[i]["Code"], dt[i]["Name"]),
                        Value = dt[i]["ID"].ToString(),
                    };
                    list.Add(nodes);
                }

            return list;
        }

        public string RootName
        {
            get { return GetGlobalResourceObject("AADR", "AADR_StoreMarketingOrgan_001").ToString(); }
        }

        /// <summary>
        /// The tree is visible only when the APP_Lanmeria_Franchise option is exactly "1"; this is
        /// read again on every access.
        /// </summary>
        public bool Visible
        {
            get
            {
                string isFranchise = accInfoService.GetAccountInfo("APP", "APP_Lanmeria_Franchise").Value;
                bool result = isFranchise == "1" ? true : false;
                return result;
            }
        }

        /// <summary>
        /// 根据门店结算方式查询门店sql语句拼接。
        /// </summary>
        private void GetSettleStyleSql(ref string whereOql)
        {
            //查询条件-结算方式
            string strSettleStyle = "StoreDTO.SettleStyleDetails.SettleStyle.ID";
            // Replacement happens only when the exact text "<field> in (<values>)" is present. If
            // the extracted values differ in spacing, the condition is left unchanged.
            if (whereOql.Contains(strSettleStyle))
            {
                string strValues = Search_string(whereOql, "('", "'))", strSettleStyle);
                if (strValues != "")
                {
                    whereOql = whereOql.Replace(strSettleStyle + " in (" + strValues + ")", "StoreDTO.SettleStyleDetails.idStoreDTO in (select distinct idStoreDTO from AA_DR_Store_SettleStyle where idsettlestyle in (" + strValues + ") )");
                }
            }
            //查询条件-账户
            strSettleStyle = "StoreDTO.SettleStyleDetails.BankAccount.ID";
            if (whereOql.Contains(strSettleStyle))
            {
                string strValues = Search_string(whereOql, "('", "'))", strSettleStyle);
                if (strValues != "")
                {
                    whereOql = whereOql.Replace(strSettleStyle + " in (" + strValues + ")", "StoreDTO.SettleStyleDetails.idStoreDTO in (select distinct idStoreDTO from AA_DR_Store_SettleStyle where idbankaccount in (" + strValues + ") )");
                }
            }
            //查询条件-账户币种
            strSettleStyle = "StoreDTO.SettleStyleDetails.BankAccount.Currency.ID";
            if (whereOql.Contains(strSettleStyle))
            {
                string strValues = Search_string(whereOql, "('", "'))", strSettleStyle);
                if (strValues != "")
                {
                    // Currency IDs are mapped to bank accounts first, so a store matches when any
                    // of its settle-style rows uses an account in one of those currencies.
                    whereOql = whereOql.Replace(strSettleStyle + " in (" + strValues + ")", "StoreDTO.SettleStyleDetails.idStoreDTO in (select distinct idStoreDTO from AA_DR_Store_SettleStyle where idbankaccount in (select id from AA_BankAccount where idcurrency in (" + strValues + ")) )");
                }
            }
        }

        /// <summary>
        /// 根据门店班次信息查询门店sql语句拼接。
        /// </summary>
        private void GetShiftSql(ref string whereOql)
        {
            //查询条件-班次
            string strSettleStyle = "StoreDTO.ShiftDetails.ShiftName.ID";
            // Turns the equality form into a set test; for example
            // StoreDTO.ShiftDetails.ShiftName.ID='s1' becomes StoreDTO.ShiftDetails.idStoreDTO in
            // (select distinct idStoreDTO from AA_DR_Store_Shift where shiftname in ('s1') ).
            if (whereOql.Contains(strSettleStyle))
            {
                string strValues = Search_string(whereOql, "='", "')", strSettleStyle);
                if (strValues != "")
                {
                    whereOql = whereOql.Replace(strSettleStyle + "=" + strValues, "StoreDTO.ShiftDetails.idStoreDTO in (select distinct idStoreDTO from AA_DR_Store_Shift where shiftname in (" + strValues + ") )");
                }
            }

        }

        /// <summary>
        /// Searches from TargetName for FirstStr, then for endStr, and returns the text from the
        /// character after FirstStr's first character through the first character of endStr. For "X
        /// in ('a','b'))" with "('" and "'))" the result is 'a','b'. A missing FirstStr makes start
        /// -1, and the resulting exception returns "".
        /// </summary>
        private string Search_string(string whereOql, string FirstStr, string endStr, string TargetName)
        {
            try
            {
                int start = whereOql.IndexOf(FirstStr, whereOql.IndexOf(TargetName), StringComparison.CurrentCultureIgnoreCase);
                int end = whereOql.IndexOf(endStr, start, StringComparison.CurrentCultureIgnoreCase);
                return whereOql.Substring(start + 1, end - start);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// s and e are used as regex patterns without escaping. The result is the shortest text
        /// between them, or "" when there is no match.
        /// </summary>
        private string GetValue(string str, string s, string e)
        {
            Regex rg = new Regex("(?<=(" + s + "))[.\\s\\S]*?(?=(" + e + "))", RegexOptions.Multiline | RegexOptions.Singleline);
            return rg.Match(str).Value;
        }

        private void GetMarketSql(ref string whereOql)
        {
            string resStr = "StoreDTO.IsContainLowerMarktingOran=1";
            if (whereOql.Contains(resStr))
            {
                string curmarketId = "";
                whereOql = " and StoreDTO.idmarketingorgan in (select IDSon from AA_ParentMarketingOrgan where IDParent in (" + curmarketId + ")) ";
                whereOql = whereOql.Replace(resStr, "");
            }
            resStr = "StoreDTO.IsContainLowerMarktingOran=0";
            if (whereOql.Contains(resStr))
            {
                whereOql = whereOql.Replace(resStr, "");
            }
        }

        private string GetCurrentMarketingOrganID()
        {
            IUserService user = (IUserService)ServiceFactory.getService(typeof(IUserService));
            Ufida.T.EAP.Privilege.UserDTO userDTO = user.GetCurrentUser();
            MarketingOrganDTO MarketingOrganDTO = userDTO.MarketingOrganDTO;
            if (MarketingOrganDTO == null)
            {
                MarketingOrganDTO = new MarketingOrganDTO();
                MarketingOrganDTO.IsHeaderQuaters = true;
                MarketingOrganDTO.ID = "4AD74463-E871-4DC1-BEB0-6E6EAA0A6386";
            }
            return MarketingOrganDTO.ID.ToString();
        }
    }
}
