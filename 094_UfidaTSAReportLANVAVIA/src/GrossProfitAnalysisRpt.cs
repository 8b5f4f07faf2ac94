/*
 * Gross-profit analysis report page. Before the base Init runs, it rewrites this report's stored
 * metadata with direct SQL. The SA accounting option decides whether sale-invoice or sale-delivery
 * fields drive the user-defined columns, search items, group items and the settle-customer column.
 * Later page steps fill the two cost-price combo boxes from the user's cost rights and decide from
 * the current grouping which integral columns the user may see. They also add the
 * groupByOnlyOrderCode parameter. BeforeAssociate reroutes a drill-through from a sale delivery
 * dated before the system open date. SetDefItemStatus and SetSettleCustomer share the
 * StringBuilder fields, so the order of calls in Init matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.Web.Report;
using System.Web.UI.WebControls;
using Ufida.T.EAP.ReportModel;
using Ufida.T.BAP.Base.Util;
using Ufida.T.DI.Helper;
using Ufida.T.EAP.Voucher.WebComponent.Remote;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.SA.Report.DTO;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.LANVAVIA.ReportServiceImpl;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SA.Interface;
using Ufida.T.SA.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Report.Model;
using Ufida.T.BAP.Web.Report.UITemplate;
using Ufida.T.EAP.Aop;
using Ufida.T.SA.Report.Interface;
using Ufida.T.EAP.DataBase;
using Ufida.T.ST.ComeDetailRptDomain.Service;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.SM.Interface;
using Ufida.T.Excel;
using Ufida.T.EAP.Report.Business;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.QueryExt.Constants;
using Ufida.T.BAP.Web.Util;
using GetSystemOption = Ufida.T.LANVAVIA.Util.GetSystemOption;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.SearchControl;

namespace Ufida.T.SA.Report.LANVAVIA
{
    /// <summary>
    /// Its RegisterEventAndHandleSimpleSearch override does not call the base version, so the base
    /// class's isLaborCost default script is never registered for this page.
    /// </summary>
    internal class GrossProfitAnalysisRpt : SAReportWithSimpleSearchBase ,IBeforeAssociate
    {
        /// <summary>
        /// Reads the SA accounting option ("SA", "SAAccount") in both metadata-rewriting methods.
        /// </summary>
        private IAccountOptionService accountInfoService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
        /// <summary>
        /// Its executeNonQuery runs the SQL batches built by this class.
        /// </summary>
        ISalePriceDetailListService dbSession = ServiceFactory.getService(typeof(ISalePriceDetailListService)) as ISalePriceDetailListService;
        /// <summary>
        /// Batch for eap_reporttablecol rows: executeNonQuery replaces it with a new builder, and
        /// SetSettleCustomer then appends to that same builder.
        /// </summary>
        StringBuilder updateCol = new StringBuilder();
        /// <summary>
        /// Search-item and group-info batches, built and run only inside executeNonQuery.
        /// </summary>
        StringBuilder updateSearch = new StringBuilder();
        StringBuilder updateGroup = new StringBuilder();
        /// <summary>
        /// Defines groupByOnlyOrderCode with default 0, then reporttype. The first one's default
        /// becomes 1 only when the solution is grouped by exactly one column whose field name is
        /// idpuorder in any letter case. Example: groups [IDPUORDER] give 1, while groups
        /// [idpuorder, inventoryCode] keep 0.
        /// </summary>
        protected override void AddAndSetReportParameterDefine()
        {
            GroupColumnInfoCollection groupInfos = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(this.Context.ReportSolution);

            this.Context.ReportHelper.AddParameterDefinition(
                "groupByOnlyOrderCode",
                0,
                Ufida.T.EAP.ReportModel.TDataType.Int);

            // Passes the helper's current ReportType as an int parameter.
            this.Context.ReportHelper.AddParameterDefinition("reporttype", this.Context.ReportHelper.ReportType, TDataType.Int);

            ReportParameter groupByOnlyOrderCodeParameter = new ReportParameter();
            // A null collection, or a grouping of any other size than one, leaves the default at
            // 0.
            if (groupInfos != null && groupInfos.GroupColumnInfos.Count == 1)
            {
                if (groupInfos.GroupColumnInfos[0].FieldName.ToLower() == "idpuorder")
                {
                    // This sets the default on the second-to-last entry of ReportParameters,
                    // groupByOnlyOrderCode, which is added just before reporttype above.
                    int count = this.Context.ReportHelper.ReportParameters.Count;
                    if (count > 1)
                    {
                        this.Context.ReportHelper.ReportParameters[count - 2].DefaultValue = 1;
                    }
                }
            }
            else
            {
                groupByOnlyOrderCodeParameter = new ReportParameter("groupByOnlyOrderCode", "0");
            }
        }

        /// <summary>
        /// 注册简单查询控件的事件并进行处理
        /// </summary>
        protected override void RegisterEventAndHandleSimpleSearch()
        {

            // Display texts for the default entries chosen below.
            string strInvSCost = System.Web.HttpContext.GetGlobalResourceObject("SA", "ClientTip_InvSCost").ToString();
            string strCost = System.Web.HttpContext.GetGlobalResourceObject("SA", "ClientTip_Common_ACCOUNTING_COST").ToString();
            string strLatestCost = System.Web.HttpContext.GetGlobalResourceObject("SA", "ClientTip_LatestCost").ToString();
            // The user's rights on the LatestCost and InvSCost items of group AA1022; together
            // they decide which cost-price codes each combo box may list.
            bool bLatestCost = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "LatestCost");
            bool bInvSCost = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "InvSCost");
            bool isAccount = SAAuthHelper.IsInvoiceAccount();
            IEnumService enService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;

            // Both boxes are looked up by filter name, and either may be absent from the search
            // plan.
            RefComboBox cb = base.SearchManager.FindFilterControlByName<RefComboBox>("CostPriceType");
            RefComboBox cb1 = base.SearchManager.FindFilterControlByName<RefComboBox>("NoOutCostPriceType");
            // Both boxes present: each gets a client change handler, a code filter and a default.
            // With both rights, cb lists '00','02','03','01' and shows '00'. cb1 lists
            // '02','03','01' and ends on '01', because the InvSCost branch overwrites its '02'
            // default. With LatestCost only, cb lists '00','02','03' (default '00') and cb1 lists
            // '02','03' (default '02'). With InvSCost only, both list '01' with default '01'.
            if (cb != null && cb1!=null)
            {
                cb.OnRefChanged = "ChangeCostPriceType";
                ((EditControl)cb1).OnValueChange = "ChangeNoOutCostPriceType";

                StringBuilder strWhere = new StringBuilder(" code in (");
                StringBuilder str1Where = new StringBuilder(" code in (");

                if (bLatestCost)
                {
                    strWhere.Append(@"'00','02','03'");
                    cb.Text =strCost;
                    cb.Code = "00";
                    cb.Value = "00";
                    str1Where.Append(@"'02','03'");
                    cb1.Text = strLatestCost;
                    cb1.Code = "02";
                    cb1.Value = "02";
                }
                if (bInvSCost)
                {
                    if (bLatestCost)
                    {
                        // The comma prefix is used only when the LatestCost branch already wrote
                        // codes, so the IN list stays well-formed.
                        strWhere.Append(@",'01'");
                        str1Where.Append(@",'01'");
                        cb1.Text = strInvSCost;
                        cb1.Code = "01";
                        cb1.Value = "01";
                    }
                    else
                    {
                        strWhere.Append(@"'01'");
                        cb.Text = strInvSCost;
                        cb.Code = "01";
                        cb.Value = "01";
                        str1Where.Append(@"'01'");
                    }
                }
                strWhere.Append(@")");
                str1Where.Append(@")");

                // With neither right both filters read " code in ()". Replace turns that into "
                // code in ('00')", so the enum query never gets an empty IN list; the defaults
                // stay as they were.
                cb.EnumItems = enService.getEnumValues("89C48D2F-08C4-4DE3-9802-5A310FF862FB", strWhere.Replace("()", "('00')").ToString());
                cb1.EnumItems = enService.getEnumValues("89C48D2F-08C4-4DE3-9802-5A310FF862FB", str1Where.Replace("()", "('00')").ToString());
            }
            else if (cb != null)
            {
                cb.OnRefChanged = "ChangeCostPriceType";

                StringBuilder strWhere = new StringBuilder(" code in (");

                if (bLatestCost)
                {
                    strWhere.Append(@"'00','02','03'");
                    cb.Text = strCost;
                    cb.Code = "00";
                    cb.Value = "00";
                }
                if (bInvSCost)
                {
                    if (bLatestCost)
                    {
                        strWhere.Append(@",'01'");
                    }
                    else
                    {
                        strWhere.Append(@"'01'");
                        cb.Text = strInvSCost;
                        cb.Code = "01";
                        cb.Value = "01";
                    }
                }
                strWhere.Append(@")");

                cb.EnumItems = enService.getEnumValues("89C48D2F-08C4-4DE3-9802-5A310FF862FB", strWhere.Replace("()", "('00')").ToString());
            }
        }
        /// <summary>
        /// 当高级查询单击时，清除简单查询中的文字控件的值 
        /// </summary>
        protected override void ClearSimpleSearchValueWhenAdvancedSearchClick()
        {

            // The PreRender hook is added only when the report may show data and the search style
            // is not advanced.
            if (Context.CtxState["CanShowReportData"] &&
                CurrentSearchStyle != Ufida.T.EAP.QueryExt.DTO.SearchStyle.advanced)
            {
                this.SearchControl.PreRender +=
                new EventHandler(UIPage_PreRender);
            }
        }

        /// <summary>
        /// 设置文本控件的值为空值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        private void UIPage_PreRender(object sender, EventArgs e)
        {
            // Clears every text or view filter control except the SaleDelivery.voucherState field;
            // the cast requires SearchControl to be a SearchPlanControl.
            foreach (FilterControl ctrl1 in ((SearchPlanControl)this.SearchControl).FilterControls)
            {
                if (ctrl1.PlanItem.SearchItem.CtrlInfo.ControlType == ControlType.TextControl
                 || ctrl1.PlanItem.SearchItem.CtrlInfo.ControlType == ControlType.ViewControl)
                {
                   if( ctrl1.PlanItem.SearchItem.FieldName != "SaleDelivery.voucherState")  //销货单状态去除默认值
                   ctrl1.ClearValue();
                }
            }
        }

        /// <summary>
        /// 初始化表格列.
        /// </summary>
        public override void InitColumn()
        {
            // Builds "columnId:flag" entries, starting with retailPrice from GetControlCols, then
            // writes the hidden and shown sets for this user. thisSaleInvoiceBalanceIntegral can
            // show only in invoice accounting with the solution grouped solely by invoiceID.
            // thisBalanceIntegral can show only outside invoice accounting with a sole
            // saleDeliveryCode grouping. Both also need membership and the SA6031
            // Member.BalanceIntegral right; every other case hides both.
            IList<string> boolItems = new List<string>();

            boolItems = GetControlCols();
            
            IList<string> canDisplayColsIDForCurrentUser = new List<string>();
            IList<string> notCanDisplayColsIDForCurrentUser = new List<string>();

            
            bool bIsAccount = SAAuthHelper.IsInvoiceAccount();
            bool bIsMember = SAAuthHelper.IsMember();
            bool bIsBalanceIntegral = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("SA6031", "Member.BalanceIntegral");
           
            GroupColumnInfoCollection groupInfos = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(this.Context.ReportSolution);
            if (groupInfos != null && groupInfos.GroupColumnInfos.Count == 1)
            {
                if (bIsAccount)
                {
                    // Compared case-sensitively, unlike the idpuorder check in
                    // AddAndSetReportParameterDefine.
                    if (groupInfos.GroupColumnInfos[0].FieldName == "invoiceID")
                    {
                        if (bIsMember != false && bIsBalanceIntegral != false)
                        {
                            boolItems.Add("thisSaleInvoiceBalanceIntegral:1");
                            boolItems.Add("thisBalanceIntegral:0");
                        }
                        else
                        {
                            boolItems.Add("thisSaleInvoiceBalanceIntegral:0");
                            boolItems.Add("thisBalanceIntegral:0");
                        }
                    }
                    else
                    {
                        boolItems.Add("thisSaleInvoiceBalanceIntegral:0");
                        boolItems.Add("thisBalanceIntegral:0");
                    }
                }
                else
                {
                    if(groupInfos.GroupColumnInfos[0].FieldName == "saleDeliveryCode")
                    {
                        if (bIsMember != false && bIsBalanceIntegral != false)
                        {
                            boolItems.Add("thisBalanceIntegral:1");
                            boolItems.Add("thisSaleInvoiceBalanceIntegral:0");
                        }
                        else
                        {
                            boolItems.Add("thisBalanceIntegral:0");
                            boolItems.Add("thisSaleInvoiceBalanceIntegral:0");
                        }
                    }
                    else
                    {
                        boolItems.Add("thisBalanceIntegral:0");
                        boolItems.Add("thisSaleInvoiceBalanceIntegral:0");
                    }
                }
            }
            else
            {
                boolItems.Add("thisBalanceIntegral:0");
                boolItems.Add("thisSaleInvoiceBalanceIntegral:0");
            }
           
            foreach (string strBool in boolItems)
            {
                // Splitting on ',', ';' or ':' gives the column id, then the flag:
                // "thisBalanceIntegral:1" becomes ["thisBalanceIntegral", "1"]. Only a flag of
                // exactly "0" hides the column; any other flag shows it.
                string[] strs = strBool.Split(',', ';', ':');
                if (strs[1] == "0")
                {
                    notCanDisplayColsIDForCurrentUser.Add(strs[0]);
                }
                else
                {
                    canDisplayColsIDForCurrentUser.Add(strs[0]);
                }
            }
            // Every branch above adds at least one ":0" entry, so the hide call always runs. The
            // show call runs only when some flag is not "0".
            if (notCanDisplayColsIDForCurrentUser.Count >= 1)
            {
                this.Context.ReportService.SetCanDisplayForTableColsByUser(this.Context.ReportName, this.Context.UserID, notCanDisplayColsIDForCurrentUser, false);
            }
            if (canDisplayColsIDForCurrentUser.Count >= 1)
            {
                this.Context.ReportService.SetCanDisplayForTableColsByUser(this.Context.ReportName, this.Context.UserID, canDisplayColsIDForCurrentUser, true);
            }
            

            ReportSolutionChange = true;
        }

       
        
        /// <summary>
        /// retailPrice is shown only when the solution is ungrouped, or grouped by inventoryCode
        /// alone. A null groupInfos counts as ungrouped.
        /// </summary>
        private IList<string> GetControlCols()
        {
            IList<string> boolItems = new List<string>();

            bool bIs = false;
            GroupColumnInfoCollection groupInfos = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(this.Context.ReportSolution);
            // Example: groups [inventoryCode] give true, [inventoryCode, customerCode] give false,
            // and no groups give true.
            if (groupInfos == null || groupInfos.GroupColumnInfos.Count == 0 || (groupInfos.IsExistGroup("inventoryCode") && groupInfos.GroupColumnInfos.Count == 1))
            {
                bIs = true;
            }
            string colName = "retailPrice";
            // Adds the retailPrice entry to boolItems by reference; InitColumn parses what it
            // adds.
            SAAuthHelper.JoinAndFlags(ref boolItems, colName, new bool[] { bIs });

            return boolItems;
        }

        public override void Init(TReportControllerContext reportContext)
        {
            // SetDefItemStatus must come first: it resets updateCol, and SetSettleCustomer then
            // appends to that builder. Both SQL passes finish before base.Init.
            SetDefItemStatus();
            //结算单位显示消货单或者销售发票上的结算单位
            SetSettleCustomer();
            base.Init(reportContext);

        }
        /// <summary>
        /// 结算单位显示消货单或者销售发票上的结算单位
        /// </summary>
        private void SetSettleCustomer()
        {

            string FieldName = "";
            // A value of "0" picks the SaleDelivery settle-customer field; any other value picks
            // the SaleInvoice one.
            AccInformationDTO Acc = accountInfoService.GetAccountInfo("SA", "SAAccount");
            System.Text.StringBuilder SQL = new StringBuilder();
            if (Acc.Value == "0")//消货单核算
            {
                FieldName = "SaleDelivery.idsettleCustomer";

            }
            else
            {
                FieldName = "SaleInvoice.idsettleCustomer";
            }

            // Points the IDSettleCustomer field of the SA_GrossProfitAnalysisRpt template at the
            // chosen field for both select and where. {FieldName} stays literal text until
            // Replace.
            SQL.AppendLine(@"update eap_reportfield 
                    set selectFieldName='{FieldName}',whereFieldName='{FieldName}'
                     where ideap_reporttemplate in(select id from eap_reporttemplate where name='SA_GrossProfitAnalysisRpt')
                    and aliasName='IDSettleCustomer'");

            // Appended, not assigned, so updateCol still holds the batch SetDefItemStatus already
            // ran, with placeholders already filled. The execution below sends that batch again
            // together with this update.
            this.updateCol.AppendLine(@" update eap_reporttablecol 
            set selectFieldName='{FieldName}'
            where [ideap_reportsolution] in (select id 
								             from  eap_reportsolution 
								             where name = 'SA_GrossProfitAnalysisRpt')
            and fieldName='IDSettleCustomer'");
            // StringBuilder.Replace edits the builder in place before ToString.
            dbSession.executeNonQuery(SQL.Replace("{FieldName}", FieldName).ToString());

            dbSession.executeNonQuery(this.updateCol.Replace("{FieldName}", FieldName).ToString());
        }

        /// <summary>
        /// 设置存货档案上的启用状态
        /// </summary>
        private void SetDefItemStatus()
        {
            //核算方式
            bool IsAccount = false;
            AccInformationDTO Acc = accountInfoService.GetAccountInfo("SA", "SAAccount");
            // Here "0" sets IsAccount, which picks the SaleInvoice names; any other value picks
            // SaleDelivery.
            if (Acc.Value == "0")//0销售发票；1销售出库单
            {
                IsAccount = true;
            }
            string voucher = "";
            string voucherDetail = "";
            if (IsAccount)
            {
                voucher = "SaleInvoice";
                voucherDetail = "SaleInvoice.SaleInvoiceDetails";
            }
            else
            {
                voucher = "SaleDelivery";
                voucherDetail = "SaleDelivery.SaleDeliveryDetails";
            }
            // Calls this class's private helper, not the service method of the same name.
            executeNonQuery(voucher, voucherDetail);
        }

        /// <summary>
        /// 执行SQL
        /// </summary>
        /// <param name="vouhcer"></param>
        /// <param name="voucherDetail"></param>
        private void executeNonQuery(string vouhcer, string voucherDetail)
        {
            //报表预约列
            updateCol = new System.Text.StringBuilder();
            //搜索预约列
            updateSearch = new System.Text.StringBuilder();
            //报表分组列预约
            updateGroup = new System.Text.StringBuilder();
            // Hides this solution's columns bound to user-defined fields of the voucher or its
            // details, except those whose RefDtoProp is an inventory priuserdef reference.
            updateCol.Append(@"
            update eap_reporttablecol 
            set candisplay =0
            where [ideap_reportsolution] in (select id 
								             from  eap_reportsolution 
								             where name = 'SA_GrossProfitAnalysisRpt')
            and  (DTOProp like  '{voucher}.%userdef%' or DTOProp like '{voucherDetail}.%userdef%') and RefDtoProp not like 'Inventory.InventoryDTO.priuserdef%'");
            updateCol.Append(@"
            update eap_reporttablecol 
            set candisplay =0
            where [ideap_reportsolution] in (select id 
								             from  eap_reportsolution 
								             where name = 'SA_GrossProfitAnalysisRpt')
            and  (DTOProp like  '{voucher}.%userdef%' or DTOProp like '{voucherDetail}.%userdef%') and RefDtoProp like 'Inventory.InventoryDTO.priuserdef%' and candisplay =0");
            updateCol.Append(@"
            update eap_reporttablecol 
            set candisplay =1
            where [ideap_reportsolution] in (select id 
								             from  eap_reportsolution 
								             where name = 'SA_GrossProfitAnalysisRpt')
            and  (DTOProp like  '{voucher}.%userdef%' or DTOProp like '{voucherDetail}.%userdef%') and RefDtoProp like 'Inventory.InventoryDTO.priuserdef%' and candisplay =1");
            // Marks matching non-priuserdef search items of this report's search as system items.
            updateSearch.Append(@"update [EAP_SearchItem_Ext]
                           set issystem =1
                           where [SearchId] in(
				           select  id  from [EAP_SearchInfo_Ext] 
			               where [Name]='SA_GrossProfitAnalysisRpt')
                           and  (DTOProp like  '{voucher}.%userdef%' or DTOProp like '{voucherDetail}.%userdef%')  and RefDtoProp not like 'Inventory.InventoryDTO.priuserdef%'");
            updateSearch.Append(@"update [EAP_SearchItem_Ext]
                           set issystem =0
                           where [SearchId] in(
				           select  id  from [EAP_SearchInfo_Ext] 
			               where [Name]='SA_GrossProfitAnalysisRpt')
                           and  (DTOProp like  '{voucher}.%userdef%' or DTOProp like '{voucherDetail}.%userdef%')  and RefDtoProp not like 'Inventory.InventoryDTO.priuserdef%' and issystem =0");
            updateSearch.Append(@"update [EAP_SearchItem_Ext]
                           set issystem =1
                           where [SearchId] in(
				           select  id  from [EAP_SearchInfo_Ext] 
			               where [Name]='SA_GrossProfitAnalysisRpt')
                           and  (DTOProp like  '{voucher}.%userdef%' or DTOProp like '{voucherDetail}.%userdef%')  and RefDtoProp not like 'Inventory.InventoryDTO.priuserdef%' and issystem =1");
            // Marks group-info rows of every search plan of this report as system when bound to
            // the voucher's user-defined fields; no RefDtoProp filter applies here.
            updateGroup.Append(@"update [EAP_SearchPlanItemGroupInfo_Ext]
                                 set issystem=1
                                where PlanId in
                                ( 
                                     select id from EAP_SearchPlanInfo_Ext where [SearchId] in (
			                         select  id  from [EAP_SearchInfo_Ext] where [Name]='SA_GrossProfitAnalysisRpt')
                                )and  (DTOProp like  '{voucher}.%userdef%' or DTOProp like '{voucherDetail}.%userdef%')");
            //执行相关表列
            dbSession.executeNonQuery(updateCol.Replace("{voucher}", vouhcer).Replace("{voucherDetail}", voucherDetail).ToString());
            //搜索预约列
            dbSession.executeNonQuery(updateSearch.Replace("{voucher}", vouhcer).Replace("{voucherDetail}", voucherDetail).ToString());
            //报表分组列预约
            dbSession.executeNonQuery(updateGroup.Replace("{voucher}", vouhcer).Replace("{voucherDetail}", voucherDetail).ToString());
        }

        #region 外部关联

        /// <summary>
        /// Looks up the VoucherDate of the sale delivery whose id is in the ID query value. If that
        /// date is before the open date and code is "sa04" in any case, it sets mId and code to
        /// SYS0921 and changes the title. Returns URL text, code and title in that order. Without
        /// an ID, a found date or a matching code, code and title come back unchanged.
        /// </summary>
        public string[] BeforeAssociate(UrlInfo url, string code, string title)
        {
            string strPeriod = null;
            string strId = url.QueryString["ID"];
            if (!string.IsNullOrEmpty(strId))
            {
                ISaleDeliveryService oSM = ServiceFactory.getService(typeof(ISaleDeliveryService)) as ISaleDeliveryService;
                // Single quotes in the id are doubled, so it stays one string literal inside the
                // filter.
                UFTable table = ((IEntityFindService<SaleDeliveryDTO>)oSM).FindTable(@"VoucherDate", string.Format(@"[SaleDeliveryDTO].id='{0}'", strId.Replace("'", "''")));

                if (table.Count > 0)
                {
                    // The first column of the first row is the VoucherDate.
                    strPeriod = table[0][0].ToString();
                }
                if (!string.IsNullOrEmpty(strPeriod))
                {
                    //获取启用日期
                    DateTime openDate = Ufida.T.LANVAVIA.Util.GetSystemOption.GetOpenDate();
                    // Convert.ToDateTime parses the date text with the current culture.
                    if (Convert.ToDateTime(strPeriod) < openDate)
                    {
                        switch (code.ToLower())
                        {
                            case "sa04": 
                                url.QueryString["mId"] = "SYS0921";
                                code = "SYS0921";
                                title = "期初销货单";
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            string[] strResult = { url.ToString(), code, title };
            return strResult;
        }
        #endregion
    }
}
