/*
 * A search view for the expiry report that customises each filter control as the framework passes
 * it to SetControlState. Two numeric boxes get client-side value-change handlers. Both
 * inventory-code reference boxes are limited to items with quality-period management. The
 * price-source drop-down is built from a list of enum IDs. That list depends on two account
 * settings, the user's field rights on ST3014 and the ID of the current marketing organ. If the
 * user qualifies for none, the drop-down becomes read-only.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Web.Util;
using Ufida.T.BAP.Base.Report;
using Ufida.T.LANVAVIA.UA;
using Ufida.T.BAP.Web.WebComponent;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.ST.Report.LANVAVIA.Util;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Model;
using Ufida.T.ST.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.SM.AccountInfo.DTO;
using System.Xml.Linq;
using Ufida.T.EAP.Report.DTO.SearchModel;
using Ufida.T.CodingRuleLevel.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.Interface;
using AjaxPro;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataService.Domain.Vo;
using Ufida.T.EAP.DataService.Model.Query;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.CommonSearch.Model;

namespace Ufida.T.ST.Report.LANVAVIA
{
    class ExpiredRptSearchController : TReportSearchViewBase
    {
        #region 特定编辑控件设置
        /// <summary>
        /// Intentionally empty, so no extra search-control personalisation is applied.
        /// </summary>
        protected override void PersonalizeReportSearchControl()
        {
        }

        #endregion 特定编辑控件设置

        /// <summary>
        /// Called once per filter control; each branch tests a different FieldName, so at most one
        /// branch acts on a given control.
        /// </summary>
        protected override void SetControlState(FilterControl o, EventArgs ev)
        {
            //增加变化后时间响应
            if (o.PlanItem.SearchItem.FieldName == "WarningAdvanceDays")
            {
                NumTextBox nTemp = o.SearcherControl1 as NumTextBox;
                // Assigns the name of the handler run when the warning-advance-days value changes.
                nTemp.OnValueChange = "warningAdvanceDaysChange";
            }
            if (o.PlanItem.SearchItem.FieldName == "WarningSatge")
            {
                NumTextBox nTemp = o.SearcherControl1 as NumTextBox;
                // The field name is matched exactly as spelled, "WarningSatge".
                nTemp.OnValueChange = "warningSatgeChange";
            }
            //存货编码查询设置，只显示启用保质期管理的存货
            if (o.PlanItem.SearchItem.FieldName == "Inventory.Code")
            {
                RefComboBox InventoryRef1 = o.SearcherControl1 as RefComboBox;
                // The condition is appended with "and" so existing filters are kept. Both
                // DropDownWhere and RefWhere are changed so the quick drop-down and the full
                // reference list filter alike.
                InventoryRef1.DropDownWhere += " and InventoryDTO.IsQualityPeriod=1";
                InventoryRef1.RefWhere += " and InventoryDTO.IsQualityPeriod=1";

                RefComboBox InventoryRef2 = o.SearcherControl2 as RefComboBox;
                // The second control is the upper end of the code range, so it receives the same
                // restriction.
                InventoryRef2.DropDownWhere += " and InventoryDTO.IsQualityPeriod=1";
                InventoryRef2.RefWhere += " and InventoryDTO.IsQualityPeriod=1";
            }
            //报表权限之价格来源相关能否级联
            if (o.PlanItem.SearchItem.FieldName =="PriceSource")
            {
                RefComboBox PriceSourceRef1 = o.SearcherControl1 as RefComboBox;
                List<string> intIDList = new List<string>();
                //库存是否设置了计价，未设置时不显示成本类价格来源
                AccInformationDTO PSVisible = ReprotHelper.GetAccountInfo("SM", "PS");
                AccInformationDTO PSVisible2 = ReprotHelper.GetAccountInfo("SM", "StdIERP");
                ICommonOfStock commonService = ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock;
                // The ID is upper-cased because Equals below is a case-sensitive comparison
                // against an upper-case literal.
                string tempCurrentMarketingOrganId = commonService.GetCurrentMarketingOrgan().ID.ToString().ToUpper();
                    if (PSVisible.Value == "1" || PSVisible2.Value == "1")
                    {
                        // Cost-type sources additionally require the Amount field right on ST3014.
                        if (ReprotHelper.IsHaveFieldAuth("ST3014", "Amount"))
                        {
                            intIDList.Add("DEF394E4-6694-4DA4-B53D-BD1682CEDFC5"); //计划价
                            intIDList.Add("68D3B5B9-DEBD-40E2-BF58-4323CAC392EB"); //固定核算价
                            //如果是海外单，需要添加相应选项
                            if (tempCurrentMarketingOrganId.Equals("4AD74463-E871-4DC1-BEB0-6E6EAA0A6386"))
                            {
                                //(0, '固定成本价'),
                                intIDList.Add("E44735C6-59F2-4220-96B5-FC616C0FF7BD"); 
                                //可变成本价
                                intIDList.Add("610D5A65-179C-45A1-ABDE-B3DD92230396");
                                //(2, '移动成本价'),
                                intIDList.Add("C68C1C00-6255-48FB-8609-5BF795FAD608");
                                //单到管理
                                intIDList.Add("C5007408-891F-48BF-998A-DF04CDF9ACCF");
                                //(3, '全月加权成本价'),
                                intIDList.Add("BB295104-95D5-4BFF-B551-48E90404B691");
                                //(4, '进价'),
                                intIDList.Add("533E127F-B5B5-41A1-9566-35481BC95E5F");
                                //(5, '存货档案成本价'),
                                intIDList.Add("1F22F7A4-3A74-4DB8-8B09-C19A3545C13A");
                                //(6, '生产订单成本'),
                                intIDList.Add("306610DD-DCEC-4522-9866-D8D4BE19ADA9");
                                //(7, '外部对象成本价') 
                                intIDList.Add("B12304AD-1C41-4277-89DA-2FE49F0E772B");
                                //(8, '批次单据成本价')
                                intIDList.Add("8781B404-6F17-460D-AB5B-F094170F98B5");
                            }
                        }
                    }
                    // This check is independent of the costing settings above, so a user with only
                    // the Price right still gets one source.
                    if (ReprotHelper.IsHaveFieldAuth("ST3014", "Price"))
                    {
                        //预存进销价不判断计价
                        intIDList.Add("72C5149E-604C-4287-95F3-54061D0E81C7");//进销价
                        if (tempCurrentMarketingOrganId.Equals("4AD74463-E871-4DC1-BEB0-6E6EAA0A6386"))
                        {
                            //(0, '外销售价')
                            intIDList.Add("D258A1C3-D3C8-4358-BD15-610217A33074");
                        }
                    }
                string strID = string.Empty;
                // Builds a quoted list. For IDs A and B, the loop gives "'A','B',", the trailing
                // comma is removed, and the result is " id in ('A','B')".
                foreach (string intID in intIDList)
                {
                    strID += "'" + intID + "',";
                }
                if (string.IsNullOrEmpty(strID))
                {
                    // With no permitted source, the control is locked instead of showing an empty
                    // list.
                    PriceSourceRef1.ReadOnly = true;
                }
                else
                {
                    strID = strID.Remove(strID.LastIndexOf(','));
                    string strWhere = " id in (" + strID + ")";

                    IEnumService _svc = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
                    // Loads only the enum values whose IDs are in the list; the argument 14 is
                    // passed through as is.
                    PriceSourceRef1.EnumItems = _svc.getEnumValuesByName("StockInventoryCostExpired", strWhere, 14);
                }
            }
        }
    }
}
