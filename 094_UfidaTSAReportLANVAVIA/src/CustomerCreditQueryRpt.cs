/*
 * Runs a customer credit report page that can be analysed either by customer or by clerk, and
 * keeps the group items of the saved report solution in step with the "AnalysisBy" filter.
 * Register makes the page callable through AjaxPro and includes its client script, and
 * RegisterEventAndHandleSimpleSearch points the AnalysisBy combo at the client function
 * AnalysisByChanged. InitPage reads the search style and the AnalysisBy value, records the
 * direction in isAnalysisByClerk, and rewrites each group item's IsGroup, IsSum and
 * IsHorizontalLayout flags through the search service. Init first makes a default advanced plan
 * current for links that carry a customerid, then forces customer grouping when
 * AnalysisBy=bycustomer is requested.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Domains.PropertyTypes.Enums;
using Ufida.T.EAP.Report.Model.Report;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.SA.Report.LANVAVIA.Requests;
using Ufida.T.SA.Report.LANVAVIA.Responses;
using Ufida.T.EAP.Report.DTO.Response;
using Ufida.T.EAP.Report.DTO.Requests;
using Ufida.T.EAP.Report.DTO.ObjectCommon;
using Ufida.T.SM.Interface;
using AjaxPro;
using Ufida.T.LANVAVIA.Util;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.Model;
using System.Collections;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.DataStruct;
using Ufida.T.Report.LANVAVIA.Adv.BLL;
using Ufida.T.EAP.Voucher.WebComponent.AutoHandler;
using Ufida.T.BAP.Base.Validation;
using Ufida.T.SM.DTO.Response;
using Ufida.T.BAP.Constants;

namespace Ufida.T.SA.Report.LANVAVIA
{
    public class CustomerCreditQueryRpt : SAReportWithSimpleSearchBase
    {
        /// <summary>
        /// Callable from client script through AjaxPro. Returns the field as InitPage or Init left
        /// it on this instance, or false if neither of them set it.
        /// </summary>
        [AjaxMethod]
        public bool IsAnalysisByClerk()
        {
            return isAnalysisByClerk;
        }

        /// <summary>
        /// Needs the hosting page so AjaxPro can emit the client proxy for this type. The script
        /// include is keyed "CustomerCreditQueryRpt_js", so repeated calls add it only once.
        /// </summary>
        public static void Register(System.Web.UI.Page p)
        {
            AjaxPro.Utility.RegisterTypeForAjax(typeof(CustomerCreditQueryRpt), p);
            if (!p.ClientScript.IsClientScriptIncludeRegistered("CustomerCreditQueryRpt_js"))
            {
                p.ClientScript.RegisterClientScriptInclude("CustomerCreditQueryRpt_js", UrlInfo.GetRelationPath() + "SA/Js/ReportSearchJs/CustomerCreditQueryRpt.js");
            }
        }

        public override FilterContext GetFilterContext()
        {
            return null;
        }


        /// <summary>
        /// Returns the three association values unchanged, in the order URL text, code, title.
        /// </summary>
        public string[] BeforeAssociate(UrlInfo url, string code, string title)
        {
            return new string[] { url.ToString(), code, title };
        }

        /// <summary>
        /// 注册事件.或处理简易查询界面代码.
        /// </summary>
        protected override void RegisterEventAndHandleSimpleSearch()
        {
            //简易查询--分析方向
            RefComboBox AnalysisBy = SearchManager.FindFilterControlByName<RefComboBox>("AnalysisBy");
            // The AnalysisBy control may not be on the simple search layout. Its client change
            // handler is set only when the control is found.
            if (AnalysisBy != null)
            {
                // Name of the client-side function that runs when the reference value changes.
                AnalysisBy.OnRefChanged = "AnalysisByChanged";
            }

        }


        /// <summary>
        /// 高级查询转到简易查询时，应该清除简易查询条件
        /// </summary>
        protected override void ClearSimpleSearchValueWhenAdvancedSearchClick()
        {
        }
        /// <summary>
        /// Starts as customer analysis. InitPage sets it from the AnalysisBy control, and Init sets
        /// it when a clerk, department or marketing-organ grouping was switched off.
        /// </summary>
        private bool isAnalysisByClerk = false;
        public override void InitPage()
        {
            base.InitPage();
            // Either the posted __SEARCHSTYLE field or CurrentSearchStyle is enough to select the
            // simple-search branch.
            if ("simple" == Request.Form["__SEARCHSTYLE"] || CurrentSearchStyle == SearchStyle.Simple)//如果是简易查询
            {
                RefComboBox analysisby = SearchManager.FindFilterControlByName<RefComboBox>("AnalysisBy");
                if (analysisby != null)
                {
                    // Any AnalysisBy value other than the fixed id tested below counts as clerk
                    // analysis, and that includes an empty value.
                    isAnalysisByClerk=true;
                    if (analysisby.Value == "f3e08beb-601c-456d-a978-8fc0900c143f")//如果是按客户分析
                {
                    isAnalysisByClerk=false;
                }
                    // Called on the same ReportSolution whose SearchPlanInfo group items are
                    // changed below.
                    Context.ReportService.EditReportSolution(Context.ReportSolution);
                    //从前台的显示结果看，补上了一行表头，还得把分析条件设置到简易查询分组条件.从高级查询选择按营销人员分析.则简易查询的分组条件items存在多余.将Convert.Visible控制在前台显示而已,应当在重新初始化查询条件一定把命令到视图的这个分组条件修改了.
                    //修改为请求针对性的视图的简易查询分组条件.从而真正实现高级查询分析方向修改,简易查询的界面跟着修改.而无需重置到缺省值.
                    foreach (GroupItemInfo groupItem in Context.ReportSolution.SearchPlanInfo.GroupItemInfos)
                    {
                        // Each direction turns exactly one dimension on. The other named columns
                        // lose grouping, subtotal and horizontal layout together, so no grouping
                        // from the other direction remains.
                        if (isAnalysisByClerk)
                        {
                            #region 分析方向.按营销人员
                            if (groupItem.ColumnName == "IDClerk")
                            {
                                groupItem.IsGroup = true;
                            }
                            if (groupItem.ColumnName == "IDCustomer")
                            {
                                groupItem.IsGroup = false;
                                groupItem.IsSum = false;
                                groupItem.IsHorizontalLayout = false;
                            }
                            if (groupItem.ColumnName == "IDSaleMan")
                            {
                                groupItem.IsGroup = false;
                                groupItem.IsSum = false;
                                groupItem.IsHorizontalLayout = false;
                            }
                            if (groupItem.ColumnName == "IDSaleDepartment")
                            {
                                groupItem.IsGroup = false;
                                groupItem.IsSum = false;
                                groupItem.IsHorizontalLayout = false;
                            }
                            if (groupItem.ColumnName == "IDCustomerClass")
                            {
                                groupItem.IsGroup = false;
                                groupItem.IsSum = false;
                                groupItem.IsHorizontalLayout = false;
                            }
                            if (groupItem.ColumnName == "IDCustomerType")
                            {
                                groupItem.IsGroup = false;
                                groupItem.IsSum = false;
                                groupItem.IsHorizontalLayout = false;
                            }
                            // Runs once per item after all the checks. Items whose column is not
                            // named above are written back unchanged.
                            Context.SearchService.UpdateGroupItemInfo(groupItem);
                            #endregion
                        }
                        else
                        { //按客户分析
                            #region 分析方向.按客户
                            // The customer direction clears only IDClerk and IDDepartment.
                            // IDSaleMan, IDSaleDepartment, IDCustomerClass and IDCustomerType keep
                            // whatever state they already had.
                            if (groupItem.ColumnName == "IDCustomer")
                            {
                                groupItem.IsGroup = true;
                            }
                            if (groupItem.ColumnName == "IDClerk")
                            {
                                groupItem.IsGroup = false;
                                groupItem.IsSum = false;
                                groupItem.IsHorizontalLayout = false;
                            }
                            if (groupItem.ColumnName == "IDDepartment")
                            {
                                groupItem.IsGroup = false;
                                groupItem.IsSum = false;
                                groupItem.IsHorizontalLayout = false;
                            }
                            Context.SearchService.UpdateGroupItemInfo(groupItem);
                            #endregion
                        }
                    }
                }
            }
            else if (CurrentSearchStyle == SearchStyle.Advance) ////如果是高级查询
            {
                SearchPlanInfo searchplan = this.Context.SearchService.GetDefaultSearchPlan(this.Context.ReportName, SearchStyle.Advance, this.Context.UserID);

                // Only the first item of the default advanced plan decides this branch. When its
                // BeginValue equals the fixed id, the clerk-direction flags from the simple branch
                // are applied again; otherwise the group items are left alone.
                if (searchplan.SearchPlanItems[0].BeginValue.Equals("9e1f71c5-1583-407f-a60e-be3d5212592b"))
                {
                    Context.ReportService.EditReportSolution(Context.ReportSolution);
                    foreach (GroupItemInfo item in Context.ReportSolution.SearchPlanInfo.GroupItemInfos)
                    {
                        if (item.ColumnName == "IDClerk")
                        {
                            item.IsGroup = true;
                        }
                        if (item.ColumnName == "IDCustomer")
                        {
                            item.IsGroup = false;
                            item.IsSum = false;
                            item.IsHorizontalLayout = false;
                        }
                        if (item.ColumnName == "IDSaleMan")
                        {
                            item.IsGroup = false;
                            item.IsSum = false;
                            item.IsHorizontalLayout = false;
                        }
                        if (item.ColumnName == "IDSaleDepartment")
                        {
                            item.IsGroup = false;
                            item.IsSum = false;
                            item.IsHorizontalLayout = false;
                        }
                        if (item.ColumnName == "IDCustomerClass")
                        {
                            item.IsGroup = false;
                            item.IsSum = false;
                            item.IsHorizontalLayout = false;
                        }
                        if (item.ColumnName == "IDCustomerType")
                        {
                            item.IsGroup = false;
                            item.IsSum = false;
                            item.IsHorizontalLayout = false;
                        }
                        this.Context.SearchService.UpdateGroupItemInfo(item);
                    }
                }
            }
        }


        /// <summary>
        /// 显示报表内容.为报表设置表头,[合计]根据分析方向是否显示：分析方向展示列出来
        /// </summary>
        /// <param name="reportContext"></param>
        public override void Init(TReportControllerContext reportContext)
        {

            // Applies when the page is entered through a link carrying customerid, no search has
            // run yet (no IsSearched) and the request is not a search postback (no __SEARCHSTYLE).
            if (reportContext.QueryString["customerid"] != null && reportContext.QueryString["IsSearched"] == null)
            {
                if (Request.Form["__SEARCHSTYLE"] == null)
                {
                    SearchPlanInfo searchplan = reportContext.SearchService.GetDefaultSearchPlan(reportContext.ReportName, SearchStyle.Advance, reportContext.UserID);
                    // When the default plan belongs to another user, a private copy is saved
                    // instead. The copy gets a new id, keeps the source id in OldPlanId, resets
                    // display style and direct-search to "0", clears the filter item, and moves
                    // ownership to this user as a non-public, non-system plan.
                    if (!reportContext.UserID.Equals(searchplan.UserID))
                    {
                        searchplan.Attributes["OldPlanId"] = searchplan.ID;
                        searchplan.ID = ObjectID.NewObjectID();
                        searchplan.Attributes["ReportDisplayStyle"] = "0";
                        searchplan.Attributes["IsDirectSearch"] = "0";
                        searchplan.Attributes["ReportFilterItem"] = null;
                        searchplan.UserID = reportContext.UserID;
                        searchplan.IsPublicPlan = false;
                        searchplan.IsSystem = false;
                        reportContext.SearchService.AddSearchPlanInfo(searchplan);
                    }
                    // Done for both the copied plan and the user's own plan, before base.Init
                    // runs.
                    reportContext.SearchService.SetCurrentSearchPlan(reportContext.ReportName, SearchStyle.Advance, searchplan, reportContext.UserID);
                }
            }

            base.Init(reportContext);
            // A request with AnalysisBy=bycustomer and no IsSearched forces the customer
            // direction, whatever the saved plan says.
            if (Context.QueryString["IsSearched"] == null && Context.QueryString["AnalysisBy"] == "bycustomer")
            {
                // A simple plan with no group items has nothing to switch, so the current advanced
                // plan is loaded in its place.
                if (Context.SearchPlanInfo.SearchStyle.ToString() == "Simple" && Context.SearchPlanInfo.GroupItemInfos.Count == 0)
                {
                    Context.SearchPlanInfo = Context.SearchService.GetCurrentSearchPlan(Context.SearchName, SearchStyle.Advance, this.Context.UserID);

                }


                // Uses the same fixed id that InitPage compares AnalysisBy against, together with
                // its display text.
                Context.SearchPlanInfo.SearchPlanItems["AnalysisBy"].BeginText = "结算客户";
                Context.SearchPlanInfo.SearchPlanItems["AnalysisBy"].BeginValue = "f3e08beb-601c-456d-a978-8fc0900c143f";
                foreach (GroupItemInfo groupItem in Context.SearchPlanInfo.GroupItemInfos)
                {
                    // Clerk, department and marketing-organ groupings are switched off.
                    // isAnalysisByClerk becomes true only if at least one of them was actually
                    // grouped, and only the items that changed are saved.
                    if (groupItem.ColumnName == "IDClerk" || groupItem.ColumnName == "IDDepartment" || groupItem.ColumnName == "marketingOrganID")
                    {
                        if (groupItem.IsGroup == true)
                        {
                            groupItem.IsGroup = false;
                            groupItem.IsSum = false;
                            groupItem.IsHorizontalLayout = false;
                            isAnalysisByClerk = true;
                            Context.SearchService.UpdateGroupItemInfo(groupItem);
                        }
                    }
                }
                // IDCustomer grouping is turned on only when a clerk-side grouping was removed
                // above. If none was grouped, IDCustomer stays as it was.
                if (isAnalysisByClerk)
                {
                    Context.ReportService.EditReportSolution(Context.ReportSolution);

                    foreach (GroupItemInfo groupItem in Context.SearchPlanInfo.GroupItemInfos)
                    {
                        if (groupItem.ColumnName == "IDCustomer")
                        {
                            groupItem.IsGroup = true;
                            Context.SearchService.UpdateGroupItemInfo(groupItem);
                        }
                    }

                }
            }
        }



        /// <summary>
        /// 添加代理函数
        /// </summary>
        protected override void AddDelegateMethodToReportHelper()
        {
            // Hooks the handler below into the report helper's column and group event.
            Context.ReportHelper.Instance.onChangeColumnInfoOrGroupInfoBeforeConExp += new ChangeColumnInfoOrGroupInfoBeforeConExp(Instance_onChangeColumnInfoOrGroupInfoBeforeConExp);
            
        }

        /// <summary>
        /// Marks every IDCustomer entry in tcis as neither displayable nor displayed. The entries
        /// are changed in place, so the caller sees them hidden.
        /// </summary>
        void Instance_onChangeColumnInfoOrGroupInfoBeforeConExp(IList<GroupColumnInfo> gci, IList<ReportTableColumnInfo> tcis)
        {
            var columns = new List<ReportTableColumnInfo>();
            foreach (ReportTableColumnInfo analysisColumn in tcis)
            {
                if (analysisColumn.FieldName == "IDCustomer")
                {
                    analysisColumn.CanDisplay = false;
                    analysisColumn.Display = false;
                }
               
            }
        }

    }
}
