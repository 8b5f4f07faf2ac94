/*
 * Sets up the search controls of a gross-profit report and holds report expressions for a
 * grossProfitRate column. SetState limits the "cost" combo to the cost codes the current user has
 * field permission for under business code AA1022. It narrows the "price" combo when the current
 * marketing organ is not headquarters, then copies the cost, unit and price values from the
 * current search plan back into their controls. The two MyChangeExpression methods build
 * expression strings that compute the rate as (discountAmount - costAmount) / discountAmount,
 * summed over detail rows, and give 0 when the discount sum is 0.
 */
using System;
using Ufida.T.BAP.Web;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.WebControls;
using Ufida.T.Report.LANVAVIA.SimpleSearch.Common;
using Ufida.T.SA.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.ST.Interface;
using System.Text;
using Ufida.T.EAP.Aop.Session;

namespace Ufida.T.SA.Report.LANVAVIA
{
    public class StockInventoryGrossProfitEstimateRpt:SAReportWithSimpleSearchBase
    {
        /// <summary>
        /// 高级查询转到简易查询时，应该清除简易查询条件
        /// </summary>
        protected override void ClearSimpleSearchValueWhenAdvancedSearchClick()
        {
        }
        //是否应该按照权限来显示成本列，根据成本核算方式过滤选项
        public override void SetState()
        {
            // base.SetState runs first; the filters and values set below replace what it left in
            // the controls.
            base.SetState();
            RefComboBox cost = SearchManager.FindFilterControlByName<RefComboBox>("cost");
            if (cost != null)
            {
                bool haveLatestCostAuth = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "LatestCost");
                bool haveInvSCostAuth = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "InvSCost");
                // Builds a condition such as " code in ('01','02','03')". '01' is added with the
                // InvSCost permission and '02','03' with LatestCost, with a comma inserted only
                // when both are present.
                StringBuilder sb = new StringBuilder(" code in (");
                if (haveInvSCostAuth)
                {
                    sb.Append("'01'");
                }
                if (haveLatestCostAuth)
                {
                    if (haveInvSCostAuth)
                    {
                        sb.Append(",'02','03'");
                    }
                    else
                    {
                        // With only the LatestCost permission, the combo's selection is also
                        // preset to code 02 with its display text.
                        sb.Append("'02','03'");
                        cost.Text = "最新成本";
                        cost.Code = "02";
                        cost.Value = "02";
                    }
                }
                // With neither permission, one placeholder id is added so the condition never
                // becomes an empty "in ()".
                if (!haveInvSCostAuth && !haveLatestCostAuth)
                {
                    sb.Append("'00000000-0000-0000-0000-000000000000'");
                }
                sb.Append(")");
                if (cost != null)
                {
                    cost.DropDownWhere = sb.ToString();
                }

                IEnumService enumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
                // The same condition filters both the drop-down and the enum items loaded for the
                // combo's enum id.
                cost.EnumItems = enumService.getEnumValues("89C48D2F-08C4-4DE3-9802-5A310FF862FB", sb.ToString());
            }
            //单价类型项会根据单位、成本计算方式项改变时给出相应的选项
            ICommonOfStock service = ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock;
            // Only a marketing organ that is not headquarters gets a restricted price list;
            // headquarters keeps the list as the base left it.
            bool isHeaderQuaters = service.GetCurrentMarketingOrgan().IsHeaderQuaters;
            //分支机构过滤单价类型
            if (isHeaderQuaters == false)
            {
                RefComboBox price = SearchManager.FindFilterControlByName<RefComboBox>("price");
                if (price != null)
                {
                    StringBuilder sb = new StringBuilder(" code in (");
                    //lockPrice是分支机构不能用的值
                    sb.Append("'retailPrice','latestSalePrice'");
                    sb.Append(")");
                    price.DropDownWhere = sb.ToString();

                    IEnumService enumService = ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IEnumService)) as Ufida.T.EAP.Interface.IEnumService;
                    price.EnumItems = enumService.getEnumValues("30852973-0563-4072-943C-12C3EE36C09A", sb.ToString());
                }
            }
            // Saved plan values are applied last, so a cost value stored in the plan replaces the
            // code 02 preset above.
            if (Context.SearchPlanInfo.SearchPlanItems["cost"] != null)
            {
                RefComboBox cost1 = SearchManager.FindFilterControlByName<RefComboBox>("cost");
                if (cost1 != null)
                {
                    cost1.Value = Context.SearchPlanInfo.SearchPlanItems["cost"].BeginValue;
                    cost1.Text = Context.SearchPlanInfo.SearchPlanItems["cost"].BeginText;
                }
            }
            if (Context.SearchPlanInfo.SearchPlanItems["unit"] != null)
            {
                RefComboBox unit = SearchManager.FindFilterControlByName<RefComboBox>("unit");
                if (unit != null)
                {
                    unit.Value = Context.SearchPlanInfo.SearchPlanItems["unit"].BeginValue;
                    unit.Text = Context.SearchPlanInfo.SearchPlanItems["unit"].BeginText;
                }
            }
            if (Context.SearchPlanInfo.SearchPlanItems["price"] != null)
            {
                RefComboBox price = SearchManager.FindFilterControlByName<RefComboBox>("price");
                if (price != null)
                {
                    price.Value = Context.SearchPlanInfo.SearchPlanItems["price"].BeginValue;
                    price.Text = Context.SearchPlanInfo.SearchPlanItems["price"].BeginText;
                }
            }
        }

        /// <summary>
        /// 添加代理函数
        /// </summary>
        protected override void AddDelegateMethodToReportHelper()
        {
        }

        /// <summary>
        /// 修改合计的表达式
        /// </summary>
        void MyChangeExpressionForGroup(bool inGroupRow, bool hasMutiGroup, TTableInfo tableInfo, ReportTableColumnInfo groupMainTci
                , ReportTableColumnInfo tci, string currentGroupName)
        {
            // Only group rows of tables with several groups get a custom expression. Other calls
            // leave CustomOutputValue untouched.
            if (inGroupRow)
            {
                if (hasMutiGroup)
                {
                    string customExpForQuantity = null;
                    if (groupMainTci != null && groupMainTci.IsMutiLevelGroup)
                    {
                        // level is MutiGroupLevel - 1. For example, MutiGroupLevel 3 gives 2, so
                        // the rate is shown only where Level of the current group is at most 2,
                        // and deeper rows get an empty string. MutiGroupLevel 0 gives -1 and takes
                        // the branch without a level test.
                        int level = groupMainTci.MutiGroupLevel - 1;
                        if (level != -1)
                        {
                            if ("grossProfitRate".Equals(tci.FieldName))
                            {
                                // Rows whose eap_detailuniqueid converts to 0 add 0.00 to both
                                // sums. The outer IIF returns 0 when the discount sum is 0, so the
                                // division is skipped. Recursive makes each sum include the nested
                                // levels of the current group.
                                customExpForQuantity = "=IIF(Level(\"" + currentGroupName + "\")<=" + level + ",IIF(sum(IIf(cdbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!discountAmount.Value)),\"" + currentGroupName + "\",Recursive)=0,0,sum(IIf(cdbl(Fields!eap_detailuniqueid.Value)=0,0.00,(cdbl(Fields!discountAmount.Value)-cdbl(Fields!costAmount.Value))),\"" + currentGroupName + "\",Recursive) / sum(IIf(cdbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!discountAmount.Value)),\"" + currentGroupName + "\",Recursive)),\"\")";
                            }
                        }
                        else
                        {
                            if ("grossProfitRate".Equals(tci.FieldName))
                            {
                                customExpForQuantity = "=IIF(sum(IIf(cdbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!discountAmount.Value)),\"" + currentGroupName + "\",Recursive)=0,0,sum(IIf(cdbl(Fields!eap_detailuniqueid.Value)=0,0.00,(cdbl(Fields!discountAmount.Value)-cdbl(Fields!costAmount.Value))),\"" + currentGroupName + "\",Recursive) / sum(IIf(cdbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!discountAmount.Value)),\"" + currentGroupName + "\",Recursive)))";
                            }
                        }
                    }
                    else
                    {
                        string onlyRelationsIsBlank = "";
                        if ("grossProfitRate".Equals(tci.FieldName))
                        {
                            customExpForQuantity = "=IIF(sum(IIf(" + onlyRelationsIsBlank + ",0.00,cdbl(Fields!discountAmount.Value)),\"" + currentGroupName + "\")=0,0,sum(IIf(" + onlyRelationsIsBlank + ",0.00,(cdbl(Fields!discountAmount.Value)-cdbl(Fields!costAmount.Value))),\"" + currentGroupName + "\") / sum(IIf(" + onlyRelationsIsBlank + ",0.00,cdbl(Fields!discountAmount.Value)),\"" + currentGroupName + "\"))";
                        }
                    }
                    // Assigned for every column on this path, so columns other than
                    // grossProfitRate get null.
                    tci.CustomOutputValue = customExpForQuantity;
                }
            }
        }

        private void MyChangeExpressionForFooter(bool isCanSumColumn, bool firstGroupIsMultilevel, TTableInfo tableInfo, ReportTableColumnInfo tci)
        {
            // Footer expressions are built only for columns that can be summed. CountRows()=0
            // yields Nothing instead of a rate.
            if (isCanSumColumn)
            {
                if (firstGroupIsMultilevel)
                {
                    // When the first group is multilevel, the sums count only rows at Level 0 of
                    // its "tableGroup_" group.
                    GroupColumnInfo gc = tableInfo.GroupColumnInfos[0];
                    string columnName = "tableGroup_" + gc.ColumnName;
                    string customExpForQuantity = null;
                    if ("grossProfitRate".Equals(tci.FieldName))
                    {
                        customExpForQuantity = "=IIF(CountRows()=0,Nothing,IIF(sum(IIf(Level(\"" + columnName + "\")=0,IIf(cdbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!discountAmount.Value)), 0))=0,0,sum(IIf(Level(\"" + columnName + "\")=0,IIf(cdbl(Fields!eap_detailuniqueid.Value)=0,0.00,(cdbl(Fields!discountAmount.Value)-cdbl(Fields!costAmount.Value))), 0)) / sum(IIf(Level(\"" + columnName + "\")=0,IIf(cdbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!discountAmount.Value), 0))))";
                    }
                    // Columns other than grossProfitRate get null here as well.
                    tci.CustomOutputValue = customExpForQuantity;
                }
                else
                {
                    string customExpForQuantity = null;
                    if ("grossProfitRate".Equals(tci.FieldName))
                    {
                        // Without a multilevel first group, the same rate is computed over all
                        // detail rows of the table.
                        customExpForQuantity = "=IIF(CountRows()=0,Nothing,IIF(sum(IIf(cdbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!discountAmount.Value)))=0,0,sum(IIf(cdbl(Fields!eap_detailuniqueid.Value)=0,0.00,(cdbl(Fields!discountAmount.Value)-cdbl(Fields!costAmount.Value)))) / sum(IIf(cdbl(Fields!eap_detailuniqueid.Value)=0,0.00,cdbl(Fields!discountAmount.Value)))))";
                    }
                    tci.CustomOutputValue = customExpForQuantity;
                }

            }

        }
    }
}
