/*
 * Adjusts the search panel of a stock expiry report, then lets the base class finish it. Two
 * numeric filters are bound to client-side handlers. Both ends of the inventory code range are
 * limited to items with InventoryDTO.IsQualityPeriod=1. The PriceSource list is filled with enum
 * items chosen from account settings, field rights on "ST3014" and the current marketing organ.
 */
using System.Collections.Generic;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.ST.Interface;
using Ufida.T.LANVAVIA.UA;
using Ufida.T.EAP.WebControls;
using Ufida.T.ST.Report.LANVAVIA.Util;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt.DTO;


namespace Ufida.T.ST.Report.LANVAVIA
{
    public class ExpiredRptController : SCMReportWithSimpleSearch
    {
        /// <summary>
        /// Each handler name is a client script function. A filter that is not on the panel is
        /// skipped.
        /// </summary>
        protected override void RegisterEventAndHandleSimpleSearch()
        {
            NumTextBox ctl = SearchManager.FindFilterControlByName<NumTextBox>("WarningAdvanceDays");
            if (ctl != null)
            {
                ctl.OnValueChange = "onWarningAdvanceDaysChangedForReportView";
            }
            NumTextBox ctl2 = SearchManager.FindFilterControlByName<NumTextBox>("WarningSatge");
            if (ctl2 != null)
            {
                ctl2.OnValueChange = "onWarningSatgeChangedForReportView";
            }
        }

        //需求 增加“是否质保期管理”字段。过效期查询等表中，存货编码的基础数据选择界面需要过滤该字段为“是”的存货。
        public override void InitSearchInfo()
        {
            // The array holds the lower bound at index 0 and the upper bound at index 1. The
            // condition is appended to both the drop-down and the reference dialog of each, so
            // both bounds list the same items.
            RefComboBox[] cmbInventoryCode = SearchManager.FindBetweenControl<RefComboBox>("Inventory.Code");
            if (cmbInventoryCode != null)
            {
                (cmbInventoryCode.GetValue(0) as RefComboBox).DropDownWhere += " and InventoryDTO.IsQualityPeriod=1";
                (cmbInventoryCode.GetValue(0) as RefComboBox).RefWhere += " and InventoryDTO.IsQualityPeriod=1";

                (cmbInventoryCode.GetValue(1) as RefComboBox).DropDownWhere += " and InventoryDTO.IsQualityPeriod=1";
                (cmbInventoryCode.GetValue(1) as RefComboBox).RefWhere += " and InventoryDTO.IsQualityPeriod=1";
            }

            RefComboBox cmbPriceSource = SearchManager.FindFilterControlByName<RefComboBox>("PriceSource");
            if (cmbPriceSource != null)
            {
                List<string> ellist = new List<string>();

                // Amount-related items need either of these settings to equal "1" and also the
                // "Amount" right.
                AccInformationDTO psAccInfo = ReprotHelper.GetAccountInfo("SM", "PS");
                AccInformationDTO isAccInfo = ReprotHelper.GetAccountInfo("SM", "StdIERP");
                ICommonOfStock commonOfStock = ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock;
                // Upper-cased so the comparison with the upper-case GUID literal below does not
                // depend on how the ID is formatted.
                string marketingOrgan = commonOfStock.GetCurrentMarketingOrgan().ID.ToString().ToUpper();

                if (psAccInfo.Value == "1" || isAccInfo.Value == "1")
                {
                    if (ReprotHelper.IsHaveFieldAuth("ST3014", "Amount"))//"查看金额"
                    {
                        // These strings are enum item IDs. The ten extra items below are added
                        // only when the organ ID equals the fixed GUID.
                        ellist.Add("DEF394E4-6694-4DA4-B53D-BD1682CEDFC5");//结存单价
                        ellist.Add("68D3B5B9-DEBD-40E2-BF58-4323CAC392EB");//结存金额
                        //营销组织为商业时把 核算成本单价 核算成本金额 计划成本单价 计划成本金额 加载到查询条件
                        if (marketingOrgan.Equals("4AD74463-E871-4DC1-BEB0-6E6EAA0A6386"))
                        {
                            ellist.Add("E44735C6-59F2-4220-96B5-FC616C0FF7BD");//核算成本单价
                            ellist.Add("610D5A65-179C-45A1-ABDE-B3DD92230396");//核算成本金额
                            ellist.Add("C68C1C00-6255-48FB-8609-5BF795FAD608");//计划成本单价
                            ellist.Add("C5007408-891F-48BF-998A-DF04CDF9ACCF");//计划成本金额
                            ellist.Add("BB295104-95D5-4BFF-B551-48E90404B691");//本期入库计划总成本
                            ellist.Add("533E127F-B5B5-41A1-9566-35481BC95E5F");//本期出库计划总成本
                            ellist.Add("1F22F7A4-3A74-4DB8-8B09-C19A3545C13A");//计划结存单价
                            ellist.Add("306610DD-DCEC-4522-9866-D8D4BE19ADA9");//计划结存金额
                            ellist.Add("B12304AD-1C41-4277-89DA-2FE49F0E772B");//计划毛利
                            ellist.Add("8781B404-6F17-460D-AB5B-F094170F98B5");//计划毛利额
                        }
                    }
                }
                // Price items depend only on the "Price" right, not on the account settings.
                if (ReprotHelper.IsHaveFieldAuth("ST3014", "Price"))//查看单价
                {
                    ellist.Add("72C5149E-604C-4287-95F3-54061D0E81C7");//业务价或 销售报价单
                    if (marketingOrgan.Equals("4AD74463-E871-4DC1-BEB0-6E6EAA0A6386"))
                    {
                        ellist.Add("D258A1C3-D3C8-4358-BD15-610217A33074");//业务价
                    }
                }

                // Builds "'id1','id2'," and then strips the final comma, so two IDs give " id in
                // ('id1','id2')".
                string enumdataqname = string.Empty;
                foreach (string e in ellist)
                {
                    enumdataqname += "'" + e + "',";
                }
                // With no rights at all, no items are loaded and the control is made read-only.
                if (string.IsNullOrEmpty(enumdataqname))
                    cmbPriceSource.ReadOnly = true;
                else
                {
                    enumdataqname = enumdataqname.Remove(enumdataqname.LastIndexOf(','));
                    string whereClause = " id in (" + enumdataqname + ")";
                    IEnumService enumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
                    // Loads the "StockInventoryCostExpired" enum limited to the chosen IDs. The 14
                    // is passed through unchanged.
                    cmbPriceSource.EnumItems = (IList<Ufida.T.EAP.Domains.EnumItem>)enumService.getEnumValuesByName("StockInventoryCostExpired", whereClause, 14);
                }
            }

            // Runs only after all the local changes to the controls.
            base.InitSearchInfo();
        }

    }
}
