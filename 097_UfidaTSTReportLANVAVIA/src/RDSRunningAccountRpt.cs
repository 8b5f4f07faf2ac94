/*
 * Fills the header of a running-account report for one inventory item and adjusts how the report
 * renders. After a query, HandleTable_UserDef reads the chosen subunit key from the query result.
 * It finds the item picked in the Inventory filter, preferring the ID cached in the session over
 * the filter's raw value, and loads it through the inventory service. It then writes its
 * specification, base unit and selected subunit into the carried header items. Render and
 * AddAndSetReportParameterDefine cooperate through the order of report parameters. A column hook
 * rewrites boolean user-defined inventory columns into yes/no expressions, and drill-down links
 * become voucher URLs.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Control;
using Ufida.T.BAP.Web.Report;
using Ufida.T.EAP.SearchControl;
using Ufida.T.ST.Report.BP;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.Base.Report;
using Ufida.T.LANVAVIA.UA;
using Ufida.T.ST.DTO;

using Ufida.T.BAP.WCFServiceTest.CommonService;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.AA;
using Ufida.T.ST.Interface;
using Ufida.T.BAP.Web.LANVAVIAResource;
using System.Collections;
using Ufida.T.BAP.Lib;
using Ufida.T.EAP.Lib.Report;
using Ufida.T.ARAP.Interface;
using Ufida.T.BAP.WCFServiceTest.ContractReportService;
using Ufida.T.BAP.Web.Util;
using Ufida.T.ST.Report.LANVAVIA.Util;
using Ufida.T.EAP.SearchControl.Common;
using Ufida.T.SM.DTO;
using Ufida.T.ST.Report.BP.StrategyPattern;

namespace Ufida.T.ST.Report.LANVAVIA
{
    /// <summary>
    /// 货品流水帐
    /// </summary>
    class RDSRunningAccountRpt : SCMReportWithSimpleSearch
    {
        /// <summary>
        /// Set by HandleTable_UserDef and read by GetUnitIDByName, so the SubUnit header depends on
        /// HandleTable_UserDef having run first on this instance. It stays null until a
        /// user-defined key containing idSubunit is seen; while null, GetUnitIDByName takes its
        /// default branch and returns null.
        /// </summary>
        private string idSubunit;
        #region IStrategyCustomReportAction 成员

        /// <summary>
        /// Works in place: the same list is returned with ShowedValue overwritten only for the
        /// Specification, BaseUnit and SubUnit items, and every other item is untouched. When the
        /// inventory lookup yields null, the list comes back exactly as received.
        /// </summary>
        protected override IList<Ufida.T.EAP.Report.DTO.CarriedItemInfo> HandleTable_UserDef(IList<Ufida.T.EAP.Report.DTO.CarriedItemInfo> userDefs)
        {
            string sleString = "";
            InventoryDTO idto = new InventoryDTO();

            if (this.QueryResult != null && this.QueryResult.UserDefinedInfo != null)
            {
                foreach (KeyValuePair<string, string> info in this.QueryResult.UserDefinedInfo)
                {
                    // Contains is used rather than equality, so any key that includes idSubunit
                    // qualifies; with several such keys, the last one enumerated wins.
                    if (info.Key.Contains("idSubunit"))
                    {
                        idSubunit = info.Value.ToString();
                    }
                }
            }
            // Only the filter with ID Inventory is consulted. If there is none, idto keeps the
            // empty InventoryDTO created above, and the header items are filled from that empty
            // object instead of being skipped.
            foreach (FilterControl filterControls in this.ReportControl.FilterControls)
            {
                if (filterControls.ID == "Inventory")
                {
                    // The session key joins the report name, solution ID, filter ID and
                    // _ShowValue. When nothing is stored under it, sleString stays empty, the
                    // lookup below returns null and the header is left as it was.
                    if (Session[Context.ReportName + Context.ReportSolution.ID + filterControls.ID + "_ShowValue"] != null)
                    {
                        sleString = ((Ufida.T.EAP.Domains.DTO)Session[Context.ReportName + Context.ReportSolution.ID + filterControls.ID + "_ShowValue"]).ID.ToString();
                        // An empty ID on the cached object falls back to the filter's SelectValue.
                        if (String.IsNullOrEmpty(sleString))
                        {
                            sleString = filterControls.SelectValue;
                        }
                    }
                    // A match replaces the empty DTO; an empty key or no match makes idto null,
                    // which switches off every header update below.
                    idto = GetInventoryDTOByCode(sleString);
                }
            }

            if (idto != null)
            {
                foreach (CarriedItemInfo info in userDefs)
                {
                    if (info.ItemKey == "Specification")
                    {
                        // A null Specification, like a null Unit below, is shown as an empty
                        // string, so the item never keeps an earlier value.
                        if (idto.Specification != null)
                        {
                            info.ShowedValue = idto.Specification;
                        }
                        else
                        {
                            info.ShowedValue = "";
                        }
                    }
                    if (info.ItemKey == "BaseUnit")
                    {
                        if (idto.Unit != null)
                        {
                            info.ShowedValue = idto.Unit.Name;
                        }
                        else
                        {
                            info.ShowedValue = "";
                        }
                    }
                    if (info.ItemKey == "SubUnit")
                    {
                        info.ShowedValue = GetUnitIDByName(idto);
                    }
                }
            }
            return userDefs;
        }



        protected override bool ReportSolutionChange
        {
            get
            {
                return true;
            }
        }

        //指明当前查询要素是否已经在查询后被搜索过
        private bool IsSearched
        {
            get
            {
                if (!String.IsNullOrEmpty(this.Context.QueryString["IsSearched"]))
                    return true;
                else
                    return false;
            }
        }
        #endregion



        /// <summary>
        /// 修改表头字段
        /// </summary>
        public override void Render()
        {
            //6221201_HA财务日志表跳转时传递的groupByOnlyOrderCode参数为0时会不出数据，原因是将用作单据下联参数的groupByOnlyOrderCode做为参数绑定到数据集，可参考基础资料的另外 类似情景
            GroupColumnInfoCollection groupCols = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(this.Context.ReportSolution);
            ReportParameter rpTemp = new ReportParameter();
            // With a single group on SaleOrder.code, sets the default of the second-to-last report
            // parameter to 1; this relies on groupByOnlyOrderCode being defined just before reporttype.
            if (groupCols != null && groupCols.GroupColumnInfos.Count == 1)
            {
                if (groupCols.GroupColumnInfos[0].FieldName == "SaleOrder.code")
                {
                    int nParam = this.Context.ReportHelper.ReportParameters.Count;
                    // The count check keeps nParam - 2 from going negative; with fewer than two
                    // parameters no default is touched.
                    if (nParam > 1)
                    {
                        this.Context.ReportHelper.ReportParameters[nParam - 2].DefaultValue = 1;
                    }
                }
            }
            else
            {
                rpTemp = new ReportParameter("groupByOnlyOrderCode", "0");
            }
            // The base render runs after the default is adjusted, so it sees the changed value.
            base.Render();
        }
        /// <summary>
        /// The base definitions come first and reporttype is appended last, which leaves
        /// groupByOnlyOrderCode second from the end. Adding a definition after these two would move
        /// the slot that Render writes to.
        /// </summary>
        protected override void AddAndSetReportParameterDefine()
        {
            base.AddAndSetReportParameterDefine();
            this.Context.ReportHelper.AddParameterDefinition("groupByOnlyOrderCode", 0, TDataType.String);
            this.Context.ReportHelper.AddParameterDefinition("reporttype", this.Context.ReportHelper.ReportType, TDataType.String);
        }


        /// <summary>
        /// Overridden with an empty body and no base call, so no column initialization runs for
        /// this report.
        /// </summary>
        public override void InitColumn()
        {
          
        }
        /// <summary>
        /// 判断是否启用None-None Combination的单位
        /// </summary>
        private bool IsFloatUnit(string idunitGroup)
        {
            IUnitService unitservice = ServiceFactory.getService(typeof(IUnitService)) as IUnitService;
            UnitDTO udto = (UnitDTO)unitservice.FindList("isMainUnit=0 and idUnitGroup = '" + (idunitGroup ?? "").Replace("'", "''") + "'")[0];
            if (udto.ChangeType.Code == "00")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 通过存货Key获取存货的dto；
        /// </summary>
        private InventoryDTO GetInventoryDTOByCode(string id)
        {
            // The lookup filters on InventoryDTO.id, and single quotes are doubled before the
            // value is embedded in the filter text. Only the first match is returned; an empty id
            // or no match gives null.
            if (id != "")
            {
                IInventoryService invservice = ServiceFactory.getService(typeof(IInventoryService)) as IInventoryService;
                System.Collections.IList res = invservice.FindList("InventoryDTO.id = '" + (id ?? "").Replace("'", "''") + "'");
                if (res.Count > 0)
                    return res[0] as InventoryDTO;

            }
            return null;
        }
        /// <summary>
        /// 返回用户对应的辅助单位name    
        /// </summary>
        private string GetUnitIDByName(InventoryDTO dto)
        {
            string unitName = null;
            // String switch cases compare case-sensitively, so the lowercase idunitbymanufacture
            // case matches only that exact spelling, and unlisted keys leave unitName null. Only
            // the report subunit field is checked for null; it yields an empty string when
            // missing.
            switch (idSubunit)
            {
                case "idSubUnitByReport":
                    if (dto.GetFieldValue("SubUnitByReport") != null)
                        unitName = ((UnitDTO)dto.GetFieldValue("SubUnitByReport")).Name.ToString();
                    else
                        unitName = string.Empty;
                    break;
                case "idUnitBySale":
                    unitName = ((UnitDTO)dto.GetFieldValue("UnitBySale")).Name.ToString();
                    break;
                case "idUnitByPurchase":
                    unitName = ((UnitDTO)dto.GetFieldValue("UnitByPurchase")).Name.ToString();
                    break;
                case "idUnitByStock":
                    unitName = ((UnitDTO)dto.GetFieldValue("UnitByStock")).Name.ToString();
                    break;
                case "idunitbymanufacture":
                    unitName = ((UnitDTO)dto.GetFieldValue("UnitByManufacture")).Name.ToString();
                    break;
                case "idUnitByRetail":
                    unitName = ((UnitDTO)dto.GetFieldValue("UnitByRetail")).Name.ToString();
                    break;
                default:
                    break;
            }
            return unitName;
        }

     

        public override void InitPage()
        {
            base.InitPage();
            // Set after base.InitPage, so these values replace whatever the base initialization
            // chose.
            this.Context.ReportHelper.IsSort = false;
            this.IsFilterLinkage = true;
        }

        protected override void AddDelegateMethodToReportHelper()
        {
            // Each += adds one more subscription, so a repeated call would run the column rewrite
            // more than once per build.
            this.Context.ReportHelper.Instance.onChangeColumnInfoBeforeModelBuilded += new ChangeColumnInfoBeforeModelBuilded(Instance_onChangeColumnInfoBeforeModelBuilded);
        }

        private void Instance_onChangeColumnInfoOrGroupInfoBeforeConExp(IList<GroupColumnInfo> gci, IList<ReportTableColumnInfo> tcis)
        {
            foreach (ReportTableColumnInfo tci in tcis)
            {
                if (tci.Display == true)
                {
                    CustomExpress ce = new CustomExpress();
                    ce.Name = "Action";
                    ce.Express = "IIF(Fields!eap_reportrowtype.Value=\"83\",\"clear\",\"\"))";
                    ce.ExpType = ExpressType.Visible;
                    tci.CustomExpressList.Add(ce);
                    break;
                }
            }
        }

        private void Instance_onChangeColumnInfoBeforeModelBuilded(IList<ReportTableColumnInfo> tcis)
        {
            foreach (ReportTableColumnInfo tci in tcis)
            {
                // Picks columns whose field name contains Inventorypriuserdefdecm, whose DataType
                // is 0 and whose OutputValue is already set; all other columns keep their output.
                if (tci.OutputValue != null && tci.FieldName.Contains("Inventorypriuserdefdecm") && tci.DataType == 0)//增加用户自定义布尔型的处理
                {
                    // The expression blanks rows whose eap_reportrowtype is 83 or 0. Otherwise it
                    // shows the no parameter for a null value, yes when the value converts to 1,
                    // and no for anything else. For example, a value of 1 renders yes on a row of
                    // type 2 and nothing on a row of type 83.
                    tci.OutputValue = @"=IIf(Fields!eap_reportrowtype.Value=83,"""",IIf(Fields!eap_reportrowtype.Value=0,"""",IIf(isNothing(Fields!" + tci.FieldName + @".Value),Parameters!no.Value, IIf(CInt(Fields!" + tci.FieldName + @".Value)=1,Parameters!yes.Value,Parameters!no.Value))))";
                }

                if (tci.Childs.Count > 0)
                {
                    // Recursion applies the same rewrite to child columns at any depth.
                    Instance_onChangeColumnInfoBeforeModelBuilded(tci.Childs);
                }
            }
        }

        public override string[] SetBeforeAssociateSpecialInfo(Ufida.T.BAP.Web.Util.UrlInfo url, string code, string title)
        {
            // Code and title are ignored; each drill-down link is turned into a voucher URL built
            // from the report URL.
            return ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
        }

    }



}
