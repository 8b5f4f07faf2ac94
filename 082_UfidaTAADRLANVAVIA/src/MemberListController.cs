/*
 * Controller for the member list page: a tree of member types, a paged member grid, batch card
 * actions and small Ajax helpers for the client script. GetData fills the tree with non-system
 * member types when the user holds aa1060 List. AjaxClickEvent and InitAjaxProcess turn the chosen
 * node into a member-type filter in SearchSql. InitSearchSql and FindPage rewrite search
 * conditions: an encrypted balance wrapper, written-card flag values, birthday and age clauses,
 * and a forced sort. ExecuteAjaxAction reads checked rows and runs Enabled in one call or the card
 * actions row by row. The shared state is SearchSql, Action, PageIndex and PageSize, set before
 * FindPage reads the page.
 */
using Ufida.T.AA.DR.LANVAVIA;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.Web.Manager;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.LANVAVIA;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Privilege;

namespace Ufida.T.AA.DR.LANVAVIA
{
    [ClientObject("Ufida.T.AA.DR.Client.MemberListController")]
    public class MemberListController : BaseInfoListController<IMember, MemberDTO>, ITree
    {
        #region 事务锁

        /// <summary>
        /// Resolved once per controller instance and used only by ClearMutex.
        /// </summary>
        private IMutex mutexService = ServiceFactory.getService(typeof(IMutex)) as IMutex;

        /// <summary>
        /// 清理事务锁
        /// </summary>
        /// <param name="taskID">taskID</param>
        /// <param name="functionCode">functionCode</param>
        /// <returns>true成功，false失败</returns>
        [AjaxPro.AjaxMethod]
        public bool ClearMutex(string taskID, string functionCode)
        {
            // Any exception from clearing the lock is swallowed and reported only as false, so the
            // caller gets no error detail.
            bool flag = true;

            try
            {
                mutexService.ClearMutex(taskID, functionCode);
            }
            catch
            {
                flag = false;
            }

            return flag;
        }

        #endregion

        public string AddUrl
        {
            get { return @"BAPView/BaseInfoCard.aspx?pId=baseInfoCardView&sysId=AADR&mId=aa1070"; }
        }

        #region ITree Member

        public ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {
            ICommon commonService = ServiceFactory.getService(typeof(ICommon)) as ICommon;
            ResponseData responseData = new ResponseData();
            string searchSql = string.Empty;
            // The root node means no type filter; any other node value is taken as a member type
            // ID with single quotes doubled so it stays inside the SQL literal, e.g. O'B becomes
            // 'O''B'.
            if (data["nodeId"].ToString() == "root")
            {
                searchSql = " 1=1 ";
            }
            else
            {
                searchSql = "MemberDTO.idmembertype = '" + data["nodeId"].ToString().Replace("'", "''") + "'";
            }

            // Only the Advanced style appends the saved search condition; any other style adds a
            // no-op clause, and a missing searchStyle key leaves just the node filter.
            if (data.ContainsKey("searchStyle"))
            {
                if (data["searchStyle"].ToString() != "Advanced")
                {
                    searchSql += " AND 1=1 ";
                }
                else
                {
                    // InitSearchSql must run first because it fills SearchSql, which is appended
                    // right after.
                    InitSearchSql();
                    searchSql += " and " + SearchSql;
                }
            }

            // Selected columns follow the user's column settings for MemberDTO under this business
            // code.
            string selectFields = ColumnSetHelp.GetSelectFieldsByColumnSet(typeof(MemberDTO).Name, typeof(MemberDTO).Name, BusinessCode);
            // A missing PageIndex or PageSize key throws, and a non-numeric value makes
            // Convert.ToInt32 throw; both are set before UpdatePageSize and FindPage are called.
            PageIndex = Convert.ToInt32(data["PageIndex"]);
            PageSize = Convert.ToInt32(data["PageSize"]);
            UpdatePageSize();
            // This calls the FindPage override below, so the written-card rewrite and default
            // ordering also apply to tree clicks.
            UFTable dataTable = FindPage(selectFields, searchSql);
            responseData.Data = dataTable;
            return responseData;
        }
        public string FunctionCode
        {
            get
            {
                return "AA1070";
            }
        }

        public string RootName
        {
            // Root node text is read from the AADR global resource under this key.
            get { return GetGlobalResourceObject("AADR", "AADR_Member_00009").ToString(); }
        }
        public bool Visible
        {
            get { return true; }
        }

        public IList<TreeNodeInfo> GetData(object value, int level)
        {
            IList<TreeNodeInfo> list = new List<TreeNodeInfo>();
            // Without the aa1060 List permission an empty node list is returned.
            if (GetHoldFunctionAuth("aa1060", "List"))
            {
                IMemberType iService = ServiceFactory.getService(typeof(IMemberType)) as IMemberType;
                // Only non-system member types become nodes; each is a leaf whose text is code and
                // name separated by a space, e.g. 01 Gold, and whose value is the type ID.
                string whereSql = "MemberTypeDTO.IsSystem = 0";
                UFTable ut = iService.FindTable("ID,Name,Code", whereSql);
                if (ut != null && ut.Count > 0)
                {
                    for (int i = 0; i < ut.Count; i++)
                    {
                        TreeNodeInfo node = new TreeNodeInfo()
                        {
                            IsLeaf = true,
                            Text = string.Format("{0} {1}", ut[i]["Code"], ut[i]["Name"]),
                            Value = ut[i]["ID"].ToString()
                        };
                        list.Add(node);
                    }
                }
            }

            return list;
        }

        public void Delete(object value, int level)
        {
            // The root node is never deleted; any other value is treated as a member type ID,
            // loaded and then deleted through the member type service.
            if (value.ToString() == "root")
            {
                return;
            }
            IMemberType gradeService = ServiceFactory.getService(typeof(IMemberType)) as IMemberType;
            MemberTypeDTO dto = gradeService.FindById(value);
            gradeService.Delete(dto);
        }

        #endregion

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile("BaseInfo/DR/Js/AADR-resx.js");
            AddJsFile("BaseInfo/DR/Member/Js/MemberList.js");
        }

        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
            // Without a NodeValue key SearchSql keeps whatever the base set.
            if (data.ContainsKey("NodeValue"))
            {
                string nodeValue = data["NodeValue"].ToString();
                // A root search not triggered by clicking a node uses the saved advanced member
                // search and returns without adding OrderSql; Action and ClickNode are compared
                // ignoring case.
                if (nodeValue=="root" && data.ContainsKey("Action") && data["Action"].ToString().ToLower() == "search" && data.ContainsKey("ClickNode") && data["ClickNode"].ToString().ToLower()=="false") 
                {
                    SearchSql = SearchControlManager.GetSeachSql("AADR_MemberSearch", SearchStyle.Advanced);
                    return;
                }

                // Otherwise the node value becomes the filter, quote-doubled as in AjaxClickEvent,
                // and OrderSql is appended to it.
                SearchSql = nodeValue == "root" ? " 1=1 " : " MemberDTO.idmembertype = '" + nodeValue.Replace("'", "''") + "' ";
                SearchSql += OrderSql;
            }
        }

        protected override void InitSearchSql()
        {
            // Users without aa1060 List get the always-false condition 1!=1, so the list comes
            // back empty.
            if (GetHoldFunctionAuth("aa1060", "List")) 
            {
                // The saved advanced condition replaces SearchSql for advanced searches and for
                // export; in other cases the current SearchSql is kept and only rewritten below.
                if (GetQueryString("SearchStyle") == "Advanced" || this.Action == "Export")
                {
                    SearchSql = SearchControlManager.GetSeachSql("AADR_MemberSearch", SearchStyle.Advanced);
                }
                DateTime dateTime = UserInfo.LoginDate;

                // When the condition refers to BalanceStorage and has not been wrapped yet, each
                // reference is replaced. The stored value passes through DR_FN_StorageEncrypt with
                // argument 1, an empty result becomes 0, and the comparison runs as
                // decimal(28,14). The lowercase check stops a second pass from wrapping it again.
                if (SearchSql.IndexOf("MemberDTO.BalanceStorage") >= 0
                    && !SearchSql.ToLower().Contains("dr_fn_storageencrypt"))
                {
                    string dataFormat = @"dbo.DR_FN_StorageEncrypt(convert(varchar(8000),MemberDTO.BalanceStorage),1)";
                    SearchSql = SearchSql.Replace(@"MemberDTO.BalanceStorage", @"convert(decimal(28, 14),isnull(NULLIF(" + dataFormat +@",''),0))");
                }

                // Written-card values are mapped before the birthday clauses are added, so the
                // appended clauses are not scanned.
                SearchSql = ReplaceSpecialSQL(SearchSql);//替换查询表达式

                // Birthday and age clauses are appended only for advanced searches; MemberBirthSQL
                // gets an empty string, so it returns just those clauses, each starting with and.
                if (GetQueryString("SearchStyle") == "Advanced") 
                {
                    SearchSql += MemberBirthSQL(string.Empty);
                } 
            }
            else
            {
                SearchSql = " 1!=1 ";
            }
        }

        protected override void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            // Batch actions arrive as a serialized list of checked rows under the data key;
            // requests without it go straight to the base handler.
            if (((Dictionary<string, Object>)ctx.RequestData).ContainsKey("data"))
            {
                string data = ((Dictionary<string, Object>)ctx.RequestData)["data"].ToString();
                IList<RowInfo> checkedList = (List<RowInfo>)JsonHelper.AjaxProDeSerialize(data, typeof(List<RowInfo>));
                IList<string> list = new List<string>();
                Dictionary<string, string> dicIdForRowNumber = new Dictionary<string, string>();

                IList ids = new List<string>();
                string books = string.Empty;
                // Each row's ID is added quote-doubled to a comma-separated list, e.g. IDs a and b
                // give 'a','b' after the trailing comma is trimmed. The ID is also mapped to its
                // sequence number, with null becoming empty; a duplicate ID makes Dictionary.Add
                // throw.
                foreach (RowInfo info in checkedList)
                {
                    string id = info.ID.ToString();
                    books = books + "'" + id.Replace("'", "''") + "',";
                    object objSequenceNumber = info.SequenceNumber;
                    if (objSequenceNumber == null)
                    {
                        objSequenceNumber = "";
                    }
                    dicIdForRowNumber.Add(id, objSequenceNumber.ToString());
                    ids.Add(info.ID.ToString());
                }
                books = books.TrimEnd(',');

                //进行校验-若从会员电子商务平台下载下来的会员-只允许修改会员级别，会员类型
                CurrentService.IsMemberFromEs(books);

                // Enabled handles all rows in one service call and returns only the row count as a
                // string, e.g. three checked rows give the list [3], then returns without calling
                // the base handler.
                if (this.Action == "Enabled")
                {
                    CurrentService.Enabled(ids);
                    list.Add(dicIdForRowNumber.Count.ToString());
                    ctx.ResponseData.Data = list;
                    return;
                }
                else
                {
                    // Other actions run row by row so one failing row does not stop the rest. A
                    // failure is recorded against row number sequence plus one, and each
                    // successful row's sequence number is collected.
                    foreach (RowInfo info2 in checkedList)
                    {
                        string id = info2.ID.ToString();
                        object ts = info2.Ts;
                        try
                        {
                            if (CardManage(ctx, id))
                            {
                                list.Add(dicIdForRowNumber[id]);
                            }
                        }
                        catch (Exception ex)
                        {
                            ctx.Message.Add(new ListMessageInfo(int.Parse(dicIdForRowNumber[id]) + 1, ex));
                        }
                        // The response data is set inside the loop once any row has succeeded, and
                        // it always refers to the same growing list.
                        if (list.Count > 0)
                        {
                            ctx.ResponseData.Data = list;
                        }
                    }
                }
            }
            // All requests except Enabled, including those with batch rows, still reach the base
            // handler afterwards.
            base.ExecuteAjaxAction(ctx);
        }

        //会员卡批量操作
        private bool CardManage(AjaxActionContext ctx, string id)
        {
            // Each card action reloads the member with its state and timestamp before calling the
            // matching service method; an unrecognised action returns false, so the row is not
            // counted.
            if (this.Action == "RecordLoss")
            {
                MemberDTO member = CurrentService.FindById("ID,Code,Name,MemberState.{ID,Code,Name},ts", id);
                //更新到数据库 
                CurrentService.RecordLoss(member);
                return true;
            }
            else if (this.Action == "UnRecordLoss")
            {
                MemberDTO member = CurrentService.FindById("ID,Code,Name,MemberState.{ID,Code,Name},ts", id);
                CurrentService.UnRecordLoss(member);
                return true;
            }
            else if (this.Action == "Logout")
            {
                MemberDTO member = CurrentService.FindById("ID,Code,Name,MemberState.{ID,Code,Name},ts", id);
                CurrentService.Logout(member);
                return true;
            }
            else if (this.Action == "LogoutBalanceStorage")
            {
                // LogoutBalanceStorage also requires a non-empty IncomeItem in the request; a null
                // or empty value throws AADR_Member_Error_00017, which the caller records against
                // that row.
                object incomeItem = ((Dictionary<string, Object>)ctx.RequestData)["IncomeItem"];
                if (incomeItem == null || incomeItem.ToString() == "")
                {
                    throw new BusinessException("AADR_Member_Error_00017");
                }
                MemberDTO member = CurrentService.FindById("ID,Code,Name,MemberState.{ID,Code,Name},ts", id);
                CurrentService.LogoutBalanceStorage(member, incomeItem.ToString());
                return true;
            }
            return false;
        }

        #region 退款相关接口
        //会员状态获取
        [AjaxPro.AjaxMethod]
        public string GetMemberState(string idMember)
        {
            MemberDTO member = CurrentService.FindById("ID,Code,Name,MemberState.{ID,Code,Name}", idMember);
            // Returns the code of the member's state, loaded with only the fields listed above.
            return member.MemberState.Code;
        }

        //会员原积分储值获取
        [AjaxPro.AjaxMethod]
        public MemberDTO GetMemberInfo(string idMember)
        {
            // Requests only the listed fields, among them balance, member type storage and
            // integral flags, effective and expiration dates and source voucher type.
            MemberDTO member = CurrentService.FindById("ID,Code,Name,MemberState.{ID,Code,Name},BalanceStorage,MemberType.{ID,Code,Name,IsStorage,IsIntegral},ExpirationDate,Effectivedate,SourceVoucherType", idMember);

            return member;
        }
        #endregion

        #region 会员修改密码功能
        /// <summary>
        /// 判断当前会员是否可以修改密码
        /// </summary>
        /// <param name="idMember"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public bool CanChangePwd(string idMember)
        {
            MemberDTO member = CurrentService.FindById("ID,Code,Name,MemberState.{ID,Code,Name},MemberType.{ID,Code,Name,IsNeedPwd}", idMember);
            //会员状态不符时无法修改密码
            if (!member.MemberState.Id.Equals("C6CBFF38-386C-475C-ACAB-B60764F550DB", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            //会员类型不需要密码无法修改密码
            if (!member.MemberType.IsNeedPwd)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region 当前用户是否为总部管理机构
        /// <summary>
        /// 当前用户是否为总部管理机构(专卖系统)
        /// </summary>
        /// <param name="idMember"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public bool IsHeadMarketingOrgan(string idMember)
        {
            IUserService userService = (IUserService)ServiceFactory.getService(typeof(IUserService));
            Ufida.T.EAP.Privilege.UserDTO dto = userService.GetCurrentUser();

            // The current user's marketing organ ID is compared, ignoring case, with a fixed GUID
            // after casting the user to the privilege DTO type that carries IdMarketingOrgan.
            if (((Ufida.T.EAP.Privilege.DTO.UserDTO)dto).IdMarketingOrgan.ToString().Equals("4AD74463-E871-4DC1-BEB0-6E6EAA0A6386", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region 当前用户的权限
        /// <summary>
        /// 获取当前用户是否具有某一权限
        /// </summary>
        [AjaxPro.AjaxMethod]
        public bool GetHoldFunctionAuth(string menucode, string functionName)
        {
            IHoldFunctionAuthService oService = ServiceFactory.getService(typeof(IHoldFunctionAuthService)) as IHoldFunctionAuthService;

            bool b = false;
            string userID = this.UserInfo.UserID;

            // An empty user ID returns false without asking the permission service.
            if (!string.IsNullOrEmpty(userID))
            {
                b = oService.IsHasAuth(userID, menucode, functionName);
            }
            return b;
        }
        #endregion

        #region 校验储值退卡的规则:储值余额是否大于零
        //验证储值退卡的储值余额是否大于零
        [AjaxPro.AjaxMethod]
        public bool ValidateBalanceContainForStorage(string idMember)
        {
            MemberDTO member = CurrentService.FindById("BalanceInteForStorage", idMember);

            // True only when the stored-value balance is above zero; zero, negative and null all
            // give false, since a null comparison is false.
            if (member.BalanceInteForStorage > 0 && member.BalanceInteForStorage != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region SetState
        protected override void SetState()
        {
            //当前账套为结转账套时隐藏会员卡操作
            if (Ufida.T.LANVAVIA.Util.GetSystemOption.IsCurrentAccountTransfer())
            {
                // In a transferred account set the card-operation buttons are hidden before the
                // base state is applied.
                this.UiFunction.SetFunction("Enabled,RecordLoss,UnRecordLoss,ChangeCard,ChangePwd,Logout", FunctionState.Hiden);
            }
            base.SetState();

            string userID = this.UserInfo.UserID;
            IHoldFunctionAuthService hfoService = ServiceFactory.getService(typeof(IHoldFunctionAuthService)) as IHoldFunctionAuthService;

            // Each check below hides a button the user lacks rights for: ME26 Add controls Storage
            // and ME28 Add controls IntegralForStorage.
            bool b = hfoService.IsHasHoldFunctionAuth(userID, "ME26", "Add");
            if (!b)
            {
                //储值功能
                UiFunction.SetFunction("Storage", FunctionState.Hiden);
            }

            b = hfoService.IsHasHoldFunctionAuth(userID, "ME28", "Add");
            if (!b)
            {
                //储值积分功能
                UiFunction.SetFunction("IntegralForStorage", FunctionState.Hiden);
            }

            // The three associate buttons need both the AA1060 ConsumerInfo function permission
            // and a ConsumerFieldInfo field auth type of at least 1; missing either hides all
            // three.
            b = hfoService.IsHasHoldFunctionAuth(userID, "AA1060", "ConsumerInfo");
            IHoldFieldAuthService iHoldFieldAuthService = ServiceFactory.getService(typeof(IHoldFieldAuthService)) as IHoldFieldAuthService;
            int r = iHoldFieldAuthService.GetFieldAuthType(userID, "AA1060", "ConsumerFieldInfo");
            if (!b || r < 1)
            {
                //关联零售
                this.UiFunction.SetFunction("AssociateRetail", FunctionState.Hiden);
                //关联消费
                this.UiFunction.SetFunction("AssociateIntegral", FunctionState.Hiden);
                //关联储值
                this.UiFunction.SetFunction("AssociateStorage", FunctionState.Hiden);
            }
        }
        #endregion

        #region 重载分页查询
        /// <summary>
        /// 重载导出查询--增加数据过滤
        /// </summary>
        /// <param name="selectedFields"></param>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            // Written-card values are rewritten on every paged read, whichever path built the
            // condition.
            whereOql = ReplaceSpecialSQL(whereOql);//替换查询表达式
            // Advanced-search export, list print and print preview get the birthday and age
            // clauses here; MemberBirthSQL cuts off any existing order by before appending them.
            if ((this.GetQueryString("SearchStyle") == "Advanced") && (this.Action == "Export" || this.Action == "ListPrint" || this.Action == "PrintPreview"))
                whereOql = MemberBirthSQL(whereOql);

            //更改数据库排序后，与MemberDTO.Code的排序规则不同，造成列表分页加载时数据会重新分页重复显示或遗漏，导致卡死。
            if (whereOql.IndexOf("order by", StringComparison.CurrentCultureIgnoreCase) == -1)
            {
                // When a column-set order exists it is used instead of the default MemberDTO.Code
                // order.
                if (string.IsNullOrEmpty(ColumnSetOrderSql))
                {
                    whereOql += @" order by MemberDTO.Code asc";
                }
                else
                {
                    whereOql += " order by " + this.ColumnSetOrderSql;
                }
            }

            UFTable ut=base.FindPage(selectedFields, whereOql);
            return ut;
        }
        #endregion

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
        }

        #region 卡片打印，读卡验证相关接口

        [AjaxPro.AjaxMethod]
        public bool IsWritedCard(object id)
        {
            MemberDTO dto = CurrentService.FindByIdNoAuth(id);
            return dto.IsWritedCard;
        }

        [AjaxPro.AjaxMethod]
        public void UpdateIsWritedCard(string cardcode)
        {
            CurrentService.UpdateIsWritedCard(cardcode);
        }

        /// <summary>
        /// 获取IC卡密码
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public string GetICCardPassWord()
        {
            IAccountOptionService iAccountOptionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            SM.AccountInfo.DTO.AccInformationDTO iCCardPassWordDto = iAccountOptionService.GetAccountInfo("RE", "ICCardPassword");

            // A missing RE/ICCardPassword option yields an empty string rather than null.
            if (iCCardPassWordDto != null)
            {
                return iCCardPassWordDto.Value;
            }
            else
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// 判断外围设备接口
        /// </summary>
        /// <param name="cardcode"></param>
        [AjaxPro.AjaxMethod]
        public bool CheckMemberCardType(string cardcode)
        {
            return CurrentService.CheckMemberCardType(cardcode);
        }
        #endregion


        [AjaxPro.AjaxMethod]
        public string GetMemberTS(string id)
        {
            return CurrentService.GetMemberTS(id);
        }

        #region 会员查询替换sql
        private string ReplaceSpecialSQL(string searchSQL)
        {

            if (searchSQL.IndexOf("MemberDTO.iswritedcard") >= 0)
            {
                // Replaces each of two fixed GUID values for iswritedcard with the stored flag 1
                // or 0; only these exact lowercase texts are replaced, and the guarding IndexOf is
                // case-sensitive.
                searchSQL = searchSQL.Replace("MemberDTO.iswritedcard='f3d0f17e-6275-4f6e-810b-4bed9e45f383'"
                    , "MemberDTO.iswritedcard='1'").Replace("MemberDTO.iswritedcard='b253fbed-e2f0-4672-b095-845227a29cd7'", "MemberDTO.iswritedcard='0'");
            }

            return searchSQL;
        }
        #endregion

        private string MemberBirthSQL(string searchSQL)
        {
            string returnStrSQL = string.Empty;

            // Any trailing order by is cut off so the clauses below land in the where part;
            // FindPage then adds ordering back because none remains.
            if (!string.IsNullOrEmpty(searchSQL))
            {
                if (searchSQL.IndexOf("order by", StringComparison.CurrentCultureIgnoreCase) != -1)
                {
                    searchSQL = searchSQL.Substring(0, searchSQL.IndexOf("order by", StringComparison.CurrentCultureIgnoreCase));
                }
                returnStrSQL = searchSQL;
            }

            //取登录时间
            DateTime dateTime = this.UserInfo.LoginDate;
            //实例化查询服务
            ISearchService searchService = this.ServiceObj as ISearchService;
            //获取当前匹配查询条件
            SearchPlanInfo spi = searchService.GetCurrentSearchPlan(this.SearchName, EAP.QueryExt.DTO.SearchStyle.Advanced);
            //生日条件（月，日）
            string BirthdateBegin = string.Empty;
            string BirthdateEnd = string.Empty;
            // The lowercase MemberDTO.birthdate item is the month-day condition. Each bound drops
            // its first five characters, so a yyyy-MM-dd value gives MM-dd, and a missing bound
            // defaults to 01-01 or 12-31.
            if (spi.SearchPlanItems["MemberDTO.birthdate"] != null)
            {
                BirthdateBegin = spi.SearchPlanItems["MemberDTO.birthdate"].BeginValue;
                BirthdateEnd = spi.SearchPlanItems["MemberDTO.birthdate"].EndValue;
                if (!string.IsNullOrEmpty(BirthdateBegin) || !string.IsNullOrEmpty(BirthdateEnd))
                {
                    if (!string.IsNullOrEmpty(BirthdateBegin))
                    {
                        BirthdateBegin = BirthdateBegin.Substring(5);
                    }
                    else
                    {
                        BirthdateBegin = "01-01";
                    }
                    if (!string.IsNullOrEmpty(BirthdateEnd))
                    {
                        BirthdateEnd = BirthdateEnd.Substring(5);
                    }
                    else
                    {
                        BirthdateEnd = "12-31";
                    }

                    //判断开始结束跨年度的情况
                    if (DateTime.Parse(BirthdateBegin) > DateTime.Parse(BirthdateEnd))
                    {
                        // right(left(birthdate,10),5) takes the MM-dd part of the stored date
                        // text, compared as strings.
                        returnStrSQL += @" and ((right(left(birthdate,10),5)>='" + BirthdateBegin + @"' and right(left(birthdate,10),5)<='12-31')" +
                            @" or(right(left(birthdate,10),5)>='01-01' and right(left(birthdate,10),5)<='" + BirthdateEnd + @"')) ";
                    }
                    else
                    {
                        returnStrSQL += @" and right(left(birthdate,10),5)>='" + BirthdateBegin + @"' and right(left(birthdate,10),5)<='" + BirthdateEnd + @"'";
                    }
                }
            }
            //年龄
            if (spi.SearchPlanItems["MemberDTO.BirthDate"] != null)
            {
                BirthdateBegin = spi.SearchPlanItems["MemberDTO.BirthDate"].BeginValue;
                BirthdateEnd = spi.SearchPlanItems["MemberDTO.BirthDate"].EndValue;
                if (!string.IsNullOrEmpty(BirthdateBegin) || !string.IsNullOrEmpty(BirthdateEnd))
                {
                    if (!string.IsNullOrEmpty(BirthdateBegin))
                    {
                        // A minimum age caps the birth year, e.g. login year Y and age 20 give
                        // left(birthdate,4)<= Y-20; a maximum age of 30 gives >= Y-30. Int16.Parse
                        // throws for a non-numeric age.
                        returnStrSQL += @" and left(birthdate,4)<='" + dateTime.AddYears(((-1) * Int16.Parse(BirthdateBegin))).Year + @"'";
                    }
                    if (!string.IsNullOrEmpty(BirthdateEnd))
                    {
                        returnStrSQL += @" and left(birthdate,4)>='" + dateTime.AddYears(((-1) * Int16.Parse(BirthdateEnd))).Year + @"'";
                    }
                }
            }
            return returnStrSQL;
        }
    }
}
