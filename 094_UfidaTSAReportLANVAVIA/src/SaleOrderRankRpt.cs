/*
 * Configures the sales order distribution report. It declares the report parameters and shows or
 * hides retailPrice for the current user according to the grouping scheme. It limits the Cost
 * filter's dropdown to the cost types the user has rights to, and clears or restores search values
 * when the user moves to advanced search. Before base initialisation, Init runs SQL updates that
 * hide the user-defined fields of either the sale invoice or the sale delivery voucher, chosen by
 * an SA account option. Two private helpers write ratio expressions (gross profit rate, average
 * price, income and profit shares) as report expression strings for group rows and the detail
 * footer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.ReportModel;
using Ufida.T.BAP.Web.Report;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.SA.Report.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt.Interface;



namespace Ufida.T.SA.Report.LANVAVIA
{
    /// <summary>
    /// 销售订单分布表
    /// </summary>
    public class SaleOrderRankRpt : SAReportWithSimpleSearchBase
    {
        /// <summary>
        /// 添加代理类的方法
        /// </summary>
        protected override void AddDelegateMethodToReportHelper()
        {

        }

        /// <summary>
        /// Adds two parameters: groupByOnlyOrderCode with default 0, and reporttype carrying the
        /// helper's report type. The default becomes 1 only when the report solution groups by
        /// exactly one column whose field name is idpuorder in any letter case. Any other grouping,
        /// or a null grouping scheme, leaves it at 0.
        /// </summary>
        protected override void AddAndSetReportParameterDefine()
        {
            GroupColumnInfoCollection groupInfoCollection = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(Context.ReportSolution);//得到报表分组方案
            Context.ReportHelper.AddParameterDefinition("groupByOnlyOrderCode", 0, TDataType.String);//根据myColumnNameList，删掉选择列中按组主列组织时其他分组列带出的对应报表列。           
            Context.ReportHelper.AddParameterDefinition("reporttype", Context.ReportHelper.ReportType, TDataType.String);//传递报表类型，给订单追踪表判定用，
            ReportParameter rp = new ReportParameter();
            if (groupInfoCollection != null && groupInfoCollection.GroupColumnInfos.Count == 1)
            {
                if (groupInfoCollection.GroupColumnInfos[0].FieldName.ToLower() == "idpuorder")
                {//添加参数名，为删列作准备
                    // This relies on "groupByOnlyOrderCode" being second-to-last, just before
                    // "reporttype". If a parameter definition is inserted after either, the flag
                    // is set on the wrong parameter.
                    int paraCount = Context.ReportHelper.ReportParameters.Count;
                    // Guards the index: with fewer than two parameters there is no second-to-last
                    // entry to update.
                    if (paraCount > 1)
                    {
                        Context.ReportHelper.ReportParameters[paraCount - 2].DefaultValue = 1;
                    }
                }
            }
            else
            {//添加参数名，为删列作准备
                rp = new ReportParameter("groupByOnlyOrderCode", "0");
            }
        }

        /// <summary>
        /// 组行的计算列单独处理
        /// </summary>
        /// <param name="inGroupRow"></param>
        /// <param name="hasMutiGroup"></param>
        /// <param name="tableInfo"></param>
        /// <param name="groupMainTci"></param>
        /// <param name="tci"></param>
        /// <param name="currentGroupName"></param>
        private void MyChangeExpressionForGroup(bool inGroupRow, bool hasMutiGroup, TTableInfo tableInfo, ReportTableColumnInfo groupMainTci, ReportTableColumnInfo tci, string currentGroupName)
        {
            // Only group rows get a custom expression; a detail row leaves CustomOutputValue
            // untouched. When hasMutiGroup is false nothing is changed either.
            if (!inGroupRow)
            {
                return;
            }
            if (hasMutiGroup)
            {
                string customOutputValue = null;
                // Multi-level grouping wraps each ratio in a Level() test and aggregates with the
                // Recursive scope. Plain grouping, in the else branch, aggregates over
                // currentGroupName without that scope.
                if (groupMainTci != null && groupMainTci.IsMutiLevelGroup)
                {
                    // gLevel is the deepest level that still shows a value. Example:
                    // MutiGroupLevel 3 gives gLevel 2, so rows at Level 0, 1 and 2 get the ratio
                    // and deeper rows get an empty string. MutiGroupLevel 1 gives -1, which takes
                    // the else branch and applies the ratio with no level test.
                    int gLevel = groupMainTci.MutiGroupLevel - 1;
                    if (gLevel != -1)
                    {
                        // Gross profit rate is sum(discountAmount - costAmount) /
                        // sum(discountAmount) over the group. Rows whose eap_detailuniqueid is 0
                        // contribute 0.00, and a zero denominator yields 0. Example: discount 200
                        // and cost 150 give 50 / 200 = 0.25. The cast requires tci to be a
                        // ReportTableCol.
                        if ("grossProfitRate".Equals(((ReportTableCol)tci).FieldName))
                        {
                            customOutputValue = "=IIF(Level(\"" + currentGroupName + "\")<=" + gLevel + ",IIF(sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!discountAmount.Value)),\"" + currentGroupName + "\",Recursive)=0,0,sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,(cdbl(Fields!discountAmount.Value)-cdbl(Fields!costAmount.Value))),\"" + currentGroupName + "\",Recursive) / sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!discountAmount.Value)),\"" + currentGroupName + "\",Recursive)),\"\")";
                        }
                        // Average price is sum(discountAmount) / sum(baseQuantity), or 0 when the
                        // quantity sum is 0. Example: 300 over 12 units gives 25.
                        if ("averagePrice".Equals(((ReportTableCol)tci).FieldName))
                        {
                            customOutputValue = "=IIF(Level(\"" + currentGroupName + "\")<=" + gLevel + ",IIF(sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!baseQuantity.Value)),\"" + currentGroupName + "\",Recursive)=0,0,sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,(cdbl(Fields!discountAmount.Value))),\"" + currentGroupName + "\",Recursive) / sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!baseQuantity.Value)),\"" + currentGroupName + "\",Recursive)),\"\")";
                        }
                        // Income share is this group's taxAmount sum divided by the largest
                        // allTaxAmount value, or 0 when that maximum is 0.
                        if ("saleIncomePercent".Equals(((ReportTableCol)tci).FieldName))
                        {
                            customOutputValue = "=IIF(Level(\"" + currentGroupName + "\")<=" + gLevel + ",IIF(max(cdbl(Fields!allTaxAmount.Value))=0,0,sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,(cdbl(Fields!taxAmount.Value))),\"" + currentGroupName + "\",Recursive) / max(cdbl(Fields!allTaxAmount.Value))),\"\")";
                        }
                        // Profit share is the group's discount-minus-cost sum divided by (max
                        // allDiscountAmount - max allCostAmount); a zero difference yields 0.00.
                        if ("grossProfitPercent".Equals(((ReportTableCol)tci).FieldName))
                        {
                            customOutputValue = "=IIF(Level(\"" + currentGroupName + "\")<=" + gLevel + ",IIF((max(cdbl(Fields!allDiscountAmount.Value))-max(cdbl(Fields!allCostAmount.Value)))=0,0.00,sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,(cdbl(Fields!discountAmount.Value)-cdbl(Fields!costAmount.Value))),\"" + currentGroupName + "\",Recursive) / (max(cdbl(Fields!allDiscountAmount.Value))-max(cdbl(Fields!allCostAmount.Value)))),\"\")";
                        }
                    }
                    else
                    {//末层次multGroup          
                        // The same four ratios without the Level() wrapper, so every level of this
                        // group shows a value.
                        if ("grossProfitRate".Equals(((ReportTableCol)tci).FieldName))
                        {
                            customOutputValue = "=IIF(sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!discountAmount.Value)),\"" + currentGroupName + "\",Recursive)=0,0,sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,(cdbl(Fields!discountAmount.Value)-cdbl(Fields!costAmount.Value))),\"" + currentGroupName + "\",Recursive) / sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!discountAmount.Value)),\"" + currentGroupName + "\",Recursive)))";
                        }
                        if ("averagePrice".Equals(((ReportTableCol)tci).FieldName))
                        {
                            customOutputValue = "=IIF(sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!baseQuantity.Value)),\"" + currentGroupName + "\",Recursive)=0,0,sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,(cdbl(Fields!discountAmount.Value))),\"" + currentGroupName + "\",Recursive) / sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!baseQuantity.Value)),\"" + currentGroupName + "\",Recursive)))";
                        }
                        if ("saleIncomePercent".Equals(((ReportTableCol)tci).FieldName))
                        {
                            customOutputValue = "=IIF(max(cdbl(Fields!allTaxAmount.Value))=0,0,sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,(cdbl(Fields!taxAmount.Value))),\"" + currentGroupName + "\",Recursive) / max(cdbl(Fields!allTaxAmount.Value)))";
                        }
                        if ("grossProfitPercent".Equals(((ReportTableCol)tci).FieldName))
                        {
                            customOutputValue = "=IIF((max(cdbl(Fields!allDiscountAmount.Value))-max(cdbl(Fields!allCostAmount.Value)))=0,0,sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,(cdbl(Fields!discountAmount.Value)-cdbl(Fields!costAmount.Value))),\"" + currentGroupName + "\",Recursive) / (max(cdbl(Fields!allDiscountAmount.Value))-max(cdbl(Fields!allCostAmount.Value))))";
                        }
                    }
                }
                else
                {//“分布追踪判断
                    string orderStr = "";
                    if ("grossProfitRate".Equals(((ReportTableCol)tci).FieldName))
                    {
                        customOutputValue = "=IIF(sum(IIf(" + orderStr + ",0.00,cdbl(Fields!discountAmount.Value)),\"" + currentGroupName + "\")=0,0,sum(IIf(" + orderStr + ",0.00,(cdbl(Fields!discountAmount.Value)-cdbl(Fields!costAmount.Value))),\"" + currentGroupName + "\") / sum(IIf(" + orderStr + ",0.00,cdbl(Fields!discountAmount.Value)),\"" + currentGroupName + "\"))";
                    }
                    if ("averagePrice".Equals(((ReportTableCol)tci).FieldName))
                    {
                        customOutputValue = "=IIF(sum(IIf(" + orderStr + ",0.00,cdbl(Fields!baseQuantity.Value)),\"" + currentGroupName + "\")=0,0,sum(IIf(" + orderStr + ",0.00,(cdbl(Fields!discountAmount.Value))),\"" + currentGroupName + "\") / sum(IIf(" + orderStr + ",0.00,cdbl(Fields!baseQuantity.Value)),\"" + currentGroupName + "\"))";
                    }
                    if ("saleIncomePercent".Equals(((ReportTableCol)tci).FieldName))
                    {
                        customOutputValue = "=IIF(max(cdbl(Fields!allTaxAmount.Value))=0,0,sum(IIf(" + orderStr + ",0.00,(cdbl(Fields!taxAmount.Value))),\"" + currentGroupName + "\") / max(cdbl(Fields!allTaxAmount.Value)))";
                    }
                    if ("grossProfitPercent".Equals(((ReportTableCol)tci).FieldName))
                    {
                        customOutputValue = "=IIF((max(cdbl(Fields!allDiscountAmount.Value))-max(cdbl(Fields!allCostAmount.Value)))=0,0,sum(IIf(" + orderStr + ",0.00,(cdbl(Fields!discountAmount.Value)-cdbl(Fields!costAmount.Value))),\"" + currentGroupName + "\") / (max(cdbl(Fields!allDiscountAmount.Value))-max(cdbl(Fields!allCostAmount.Value))))";
                    }
                }
                // Assigned even when no field name matched; in that case the column's
                // CustomOutputValue becomes null.
                tci.CustomOutputValue = customOutputValue;
            }


        }
        /// <summary>
        /// 明细页脚单独处理
        /// </summary>
        /// <param name="isCanSumColumn"></param>
        /// <param name="firstGroupIsMultilevel"></param>
        /// <param name="tableInfo"></param>
        /// <param name="tci"></param>
        private void MyChangeExpressionForFooter(bool isCanSumColumn, bool firstGroupIsMultilevel, TTableInfo tableInfo, ReportTableColumnInfo tci)
        {
            // Only summable columns get a footer expression. For those, the value is replaced on
            // every call and becomes null for any field other than grossProfitRate.
            if (isCanSumColumn)
            {
                // With a multi-level first group, the footer sums only rows where Level of
                // tableGroup_<first group column> is 0, so only rows at the top level of that
                // group are counted. This needs at least one entry in tableInfo.GroupColumnInfos.
                if (firstGroupIsMultilevel)
                {
                    GroupColumnInfo firstGroup = tableInfo.GroupColumnInfos[0];
                    string tableGroupName = "tableGroup_" + firstGroup.ColumnName;
                    string customOutputValue = null;
                    if ("grossProfitRate".Equals(((ReportTableCol)tci).FieldName))
                    {
                        // CountRows()=0 yields Nothing for an empty table. Otherwise it gives the
                        // discount-minus-cost over discount ratio, with 0 when the discount sum is
                        // 0.
                        customOutputValue = "=IIF(CountRows()=0,Nothing,IIF(sum(IIf(Level(\"" + tableGroupName + "\")=0,IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!discountAmount.Value)), 0))=0,0,sum(IIf(Level(\"" + tableGroupName + "\")=0,IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,(cdbl(Fields!discountAmount.Value)-cdbl(Fields!costAmount.Value))), 0)) / sum(IIf(Level(\"" + tableGroupName + "\")=0,IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!discountAmount.Value), 0))))";
                    }
                    tci.CustomOutputValue = customOutputValue;
                }
                else
                {
                    string customOutputValue = null;
                    if ("grossProfitRate".Equals(((ReportTableCol)tci).FieldName))
                    {
                        // The same ratio taken over the whole dataset, with no level filter.
                        customOutputValue = "=IIF(CountRows()=0,Nothing,IIF(sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!discountAmount.Value)))=0,0,sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,(cdbl(Fields!discountAmount.Value)-cdbl(Fields!costAmount.Value)))) / sum(IIf(CDbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!discountAmount.Value)))))";
                    }
                    tci.CustomOutputValue = customOutputValue;
                }
            }
        }

        /// <summary>
        /// Applies per-user display flags to the columns from GetControlCols, then sets
        /// ReportSolutionChange. Each entry is split on ',', ';' or ':'; the first part is the
        /// column name and the second decides visibility, so every entry needs at least one
        /// separator. Example: 'retailPrice,0' goes to invisibleCols, while 'retailPrice,1' goes to
        /// visibleCols.
        /// </summary>
        public override void InitColumn()
        {
            IList<string> controlCols = new List<string>();
            controlCols = GetControlCols();
            //按权限控制 销售成本 : 可见不可见
            IList<string> invisibleCols = new List<string>();
            IList<string> visibleCols = new List<string>();
            string[] colVital;
            foreach (string go in controlCols)
            {
                colVital = go.Split(new char[] { ',', ';', ':' });
                //IsDef #0是标准的，#1是自定义的
                if (colVital[1] == "0")
                {
                    invisibleCols.Add(colVital[0]);
                }
                else
                {
                    visibleCols.Add(colVital[0]);
                }
            }
            //不可见列
            if (invisibleCols.Count >= 1)
            {
                // An empty list makes no service call. Hidden columns are written before shown
                // ones.
                this.Context.ReportService.SetCanDisplayForTableColsByUser(this.Context.ReportName, this.Context.UserID, invisibleCols, false);
            }
            //可见列
            if (visibleCols.Count >= 1)
            {
                this.Context.ReportService.SetCanDisplayForTableColsByUser(this.Context.ReportName, this.Context.UserID, visibleCols, true);
            }
            this.ReportSolutionChange = true;

        }


        /// <summary>
        /// Builds the column/flag list that InitColumn reads. bInvStd is true when the grouping
        /// scheme is empty or holds only the Inventory.id group, and SAAuthHelper.JoinAndFlags
        /// pairs that flag with retailPrice. Example: grouping by Inventory.id alone gives true;
        /// Inventory.id plus a customer field gives false.
        /// </summary>
        private IList<string> GetControlCols()
        {
            IList<string> controlCols = new List<string>();
            bool bInvStd = false;

            //可见性的交叉处理（ 参考V5 ）

            GroupColumnInfoCollection groupInfoCollection = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(this.Context.ReportSolution);//得到报表分组方案
            // groupInfoCollection must not be null here, because unlike
            // AddAndSetReportParameterDefine this method has no null check.
            if (groupInfoCollection.GroupColumnInfos.Count == 0 || (groupInfoCollection.IsExistGroup("Inventory.id") && groupInfoCollection.GroupColumnInfos.Count == 1))//如果分组方案为空或者分组方案仅包含存货，则为标准显示
            {
                bInvStd = true;
            }

            string strCols = "retailPrice";
            SAAuthHelper.JoinAndFlags(ref controlCols, strCols, new bool[] { bInvStd });


            return controlCols;
        }
        /// <summary>
        /// After base setup, narrows the Cost filter's dropdown to the cost codes the user may use
        /// under the AA1022 rights.
        /// </summary>
        public override void InitPage()
        {
            base.InitPage();
            Ufida.T.EAP.WebControls.RefComboBox comb_cost = this.SearchManager.FindFilterControlByName<Ufida.T.EAP.WebControls.RefComboBox>("Cost");
            string ClientTip_LatestCost = System.Web.HttpContext.GetGlobalResourceObject("SA", "ClientTip_LatestCost").ToString();
            if (comb_cost != null)
            {
                bool IsHaveLatestCostAuth = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "LatestCost");
                bool IsHaveInvSCostAuth = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "InvSCost");
                // The where-clause is built in pieces. Both rights give ' code in
                // ('01','02','03')' and InvSCost alone gives ' code in ('01')'. LatestCost alone
                // gives ' code in ('02','03')' and preselects code 02. With neither right the
                // clause is ' code in ()', which the final Replace turns into ' code in ('01')'.
                System.Text.StringBuilder sbWhere = new StringBuilder(" code in (");
                if (IsHaveInvSCostAuth)
                {
                    sbWhere.Append("'01'");
                }
                if (IsHaveLatestCostAuth)
                {
                    if (IsHaveInvSCostAuth)
                    {
                        sbWhere.Append(",'02','03'");
                    }
                    else
                    {
                        // Latest cost becomes the default only when InvSCost is missing, so 02 is
                        // the first code in the list. The caption shown comes from the global
                        // resource read earlier.
                        sbWhere.Append("'02','03'");//设置默认值
                        comb_cost.Text = ClientTip_LatestCost;
                        comb_cost.Code = "02";
                        comb_cost.Value = "02";
                    }
                }
                sbWhere.Append(")");
                comb_cost.DropDownWhere = sbWhere.Replace("()", "('01')").ToString();
            }

        }

        //点高级查询，清掉简单查询的值，不要回显
        protected override void ClearSimpleSearchValueWhenAdvancedSearchClick()
        {
            // The Cost control and its plan item may each be null; both must exist before values
            // are copied back.
            Ufida.T.EAP.WebControls.RefComboBox comb_cost = this.SearchManager.FindFilterControlByName<Ufida.T.EAP.WebControls.RefComboBox>("Cost");
            SearchPlanItem info = this.Context.SearchPlanInfo.SearchPlanItems["Cost"];
            //如果是报表查询页面跳向高级查询，需要清空之前的系统默认查询条件，否则会直接显示报表数据
            if (this.Context.CtxState["CanShowReportData"] && this.CurrentSearchStyle != SearchStyle.Advanced)
            {
                // Hooks UIPage_PreRender only when report data could already be shown and the page
                // is not in advanced mode, so Bool and Combo filters are blanked just before the
                // search control renders.
                this.SearchControl.PreRender += new EventHandler(UIPage_PreRender);
            }
            // After a report search click, the Cost combo is restored from the saved plan item:
            // BeginValue to Value, BeginText to Text and RealValue to Code.
            if (this.Context.CtxState["IsReportSearchClicked"])
            {
                if (comb_cost != null && info != null)
                {
                    comb_cost.Value = info.BeginValue;
                    comb_cost.Text = info.BeginText;
                    comb_cost.Code = info.RealValue;
                }
            }
        }

        /// <summary>
        /// Clears every filter whose control type is Bool or Combo; filters of other types keep
        /// their values.
        /// </summary>
        private void UIPage_PreRender(object sender, EventArgs e)
        {
            foreach (Ufida.T.EAP.SearchControl.FilterControl Itemc in this.SearchControl.FilterControls)
            {
                if (Itemc.PlanItem.SearchItem.CtrlInfo.ControlType == ControlType.Bool
                    || Itemc.PlanItem.SearchItem.CtrlInfo.ControlType == ControlType.Combo)
                {
                    Itemc.ClearValue();
                }
            }
        }

        /// <summary>
        /// The database updates in SetDefItemStatus run before base.Init is called.
        /// </summary>
        public override void Init(TReportControllerContext reportContext)
        {
            SetDefItemStatus();
            base.Init(reportContext);
        }
        /// <summary>
        ///  修改销售订单分布表所有方案中自定义项的状态，不适用的隐藏
        /// </summary>
        private void SetDefItemStatus()
        {
            // Picks the voucher whose user-defined fields are hidden from the SA/SAAccount option:
            // value '0' selects SaleInvoice, and any other value selects SaleDelivery.
            bool IsSAAccount = false;//查询出选项“生成专用发票还是专用发货单”的选项数据，判断后关闭不适用的自定义项

            Ufida.T.SM.AccountOption.Interface.IAccountOptionService accOptService = ServiceFactory.getService(typeof(Ufida.T.SM.AccountOption.Interface.IAccountOptionService)) as Ufida.T.SM.AccountOption.Interface.IAccountOptionService;
            Ufida.T.SM.AccountInfo.DTO.AccInformationDTO info = accOptService.GetAccountInfo("SA", "SAAccount");

            if (info.Value == "0")
            {
                IsSAAccount = true;
            }
            string vouhcer = ""; string voucherDetail = "";
            if (IsSAAccount)
            {
                vouhcer = "SaleInvoice";
                voucherDetail = "SaleInvoice.SaleInvoiceDetails";

            }
            else
            {
                vouhcer = "SaleDelivery";
                voucherDetail = "SaleDelivery.SaleDeliveryDetails";
            }
            executeNonQuery(vouhcer, voucherDetail);

        }
        /// <summary>
        /// Runs three updates scoped to SA_SaleOrderRankRpt: report table columns get candisplay =
        /// 0, search items get issystem = 1, and search plan item group entries get issystem = 1.
        /// Each update matches DTOProp values under the chosen header or detail path that contain
        /// userdef.
        /// </summary>
        private void executeNonQuery(string vouhcer, string voucherDetail)
        {
            Ufida.T.SA.Report.Interface.ISalePriceDetailListService baseService = ServiceFactory.getService(typeof(Ufida.T.SA.Report.Interface.ISalePriceDetailListService)) as Ufida.T.SA.Report.Interface.ISalePriceDetailListService;

            StringBuilder sb1 = new StringBuilder();
            sb1.Append(@"
            update eap_reporttablecol 
            set candisplay =0
            where [ideap_reportsolution] in (select id 
				                             from  eap_reportsolution 
				                             where name = 'SA_SaleOrderRankRpt')
            and  (DTOProp like  '{voucher}.%userdef%' or DTOProp like '{voucherDetail}.%userdef%')");

            StringBuilder sb2 = new StringBuilder();
            sb2.Append(@"update [EAP_SearchItem_Ext]
                           set issystem =1
                           where [SearchId] in(
				           select  id  from [EAP_SearchInfo_Ext] 
			               where [Name]='SA_SaleOrderRankRpt')
                           and  (DTOProp like  '{voucher}.%userdef%' or DTOProp like '{voucherDetail}.%userdef%')");

            StringBuilder sb3 = new StringBuilder();
            sb3.Append(@"update [EAP_SearchPlanItemGroupInfo_Ext]
                                 set issystem=1
                                where PlanId in
                                ( 
                                     select id from EAP_SearchPlanInfo_Ext where [SearchId] in (
			                         select  id  from [EAP_SearchInfo_Ext] where [Name]='SA_SaleOrderRankRpt')
                                )and  (DTOProp like  '{voucher}.%userdef%' or DTOProp like '{voucherDetail}.%userdef%')");

            // Example: SaleDelivery turns the patterns into 'SaleDelivery.%userdef%' and
            // 'SaleDelivery.SaleDeliveryDetails.%userdef%'. Replacing {voucher} first leaves
            // {voucherDetail} intact, because the character after 'voucher' differs.
            baseService.executeNonQuery(sb1.Replace("{voucher}", vouhcer).Replace("{voucherDetail}", voucherDetail).ToString());
            baseService.executeNonQuery(sb2.Replace("{voucher}", vouhcer).Replace("{voucherDetail}", voucherDetail).ToString());
            baseService.executeNonQuery(sb3.Replace("{voucher}", vouhcer).Replace("{voucherDetail}", voucherDetail).ToString());
        }
    }
}
