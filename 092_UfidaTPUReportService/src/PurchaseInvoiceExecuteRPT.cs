/*
 * Builds the SQL for a purchase invoice execution report, which sets each invoice detail line
 * against the payment and settlement amounts recorded for it, and answers drill-through requests
 * from that report. InitReportSqlContext fills the shared sqlContext with join mappings, computed
 * columns and data-permission columns. GetReportSql then joins the generated select, join, where,
 * group and order fragments and adds its own joins and filters. GetSearchOption is called on both
 * paths: it gathers grouping state, the hasAudit and settle-state choices and any URL parameters
 * into a string dictionary, and that dictionary picks the payment subqueries and filters. For
 * drill-through, ExecuteAssociate finds the clicked detail IDs and turns them into a
 * source-relation query chosen by the clicked field, with the fromField and sourceDetailId fields
 * carrying state between those calls.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.CommonOperation;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.Util;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using System.Text;
using Ufida.T.SCM.Base;
using System.Web;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Execution;
using Ufida.T.BAP.Base.BusinessService;
using Ufida.T.BAP.Base.Common;
using ReportSolution = Ufida.T.EAP.ReportModel.ReportSolution;

namespace Ufida.T.PU.Report.Service
{
    /// <summary>
    /// 采购发票执行情况表报表（核算）
    /// </summary>
    class PurchaseInvoiceExecuteRPT : ExecutionReportTemplateBase, IReportAssociate
    {
        /// <summary>
        /// Report name used to load the saved report solution for the current user when the report
        /// is opened from a menu.
        /// </summary>
        public const string currentReportName = "PU_PurchaseInvoiceExecuteRPT";
        /// <summary>
        /// Search name used to fetch the user's current search plan from ISearchService in the menu
        /// case; it holds the same text as currentReportName.
        /// </summary>
        public const string currentSearchName = "PU_PurchaseInvoiceExecuteRPT";
        //关联的表体字段
        public string fromField = string.Empty;
        //当前行ID
        public string sourceDetailId = string.Empty;

        /// <summary>
        /// Name of the Inventory unit property passed to SCMHelper.GetSubUnit when
        /// GetLeftJoinDictionary builds the ReportSubunitName and ReportSubunitPrice join
        /// conditions.
        /// </summary>
        private string DefaultUnit = "idUnitByPurchase";
        /// <summary>
        /// Read once from the current account when the instance is created, then used as the
        /// rounding precision for the sub-quantity expressions in InitReportSqlContext.
        /// </summary>
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;

        /// <summary>
        /// Maps each data-permission DTO name to the column it restricts. Partner, department and
        /// person use the header alias PurchaseInvoice, while warehouse, inventory and project use
        /// the detail alias PurchaseInvoice_b, so the query must contain both aliases for these
        /// filters to resolve. A new dictionary is built on each call.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dicMapping = new Dictionary<string, string>();
            dicMapping.Add("PartnerDTO", "PurchaseInvoice.idpartner");
            dicMapping.Add("DepartmentDTO", "PurchaseInvoice.iddepartment");
            dicMapping.Add("PersonDTO", "PurchaseInvoice.idClerk");
            dicMapping.Add("WarehouseDTO", "PurchaseInvoice_b.idwarehouse");
            dicMapping.Add("InventoryDTO", "PurchaseInvoice_b.idinventory");
            dicMapping.Add("ProjectDTO", "PurchaseInvoice_b.idproject");
            return dicMapping;
        }

        /// <summary>
        /// Appends the parts in this order: select, generated joins, extra joins, where, data
        /// permission, labor-cost filter, group by and order by. Except for group by, which gets
        /// its keyword here, each ReportSqlResult fragment is appended verbatim, so it has to bring
        /// its own keywords.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sbSql = new StringBuilder("select ");
            sbSql.Append(sqlResult.SelectSql);

            // The option dictionary decides three things below: which payment subquery is used
            // (through hasAudit), whether a settle-state filter is added, and whether order by is
            // appended (through isGrather).
            Dictionary<string, string> dictOption = GetSearchOption(sqlContext.UserID, sqlResult.WhereSql, sqlContext.ReportSearchType, this.sqlContext);
            //修改数据查询SQL，以便能获取到next语句中用到的字段
            this.sqlContext.SpecialFields = dictOption;

            // The generated joins come first so that the extra joins below can check
            // CurrentLeftTablesCollection and skip any alias that is already present.
            sbSql.Append(sqlResult.JoinSql);

            //这里是通过searchplan的参数isLaborCost的过滤,需要associate一下getsearchoption和getassociatesql的逻辑
            string laborCost = sqlContext.SearchPlanInfo.SearchPlanItems["IsLaborCost"] == null ? string.Empty :
                    sqlContext.SearchPlanInfo.SearchPlanItems["IsLaborCost"].BeginValue;
            // Both labor-cost values later filter on Inventory.IsLaborCost, so the Inventory alias
            // must exist. It is joined only when the generated joins lack it, because joining it
            // twice would repeat the alias.
            if (laborCost == "02" || laborCost == "03")
            {
                if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Inventory"))
                {
                    sbSql.Append(" inner join AA_Inventory as Inventory on Inventory.id=PurchaseInvoice_b.idinventory ");
                }
            }

            // GetChildMarketingOrganSql below builds its condition against the
            // PurchaseInvoice_MarketingOrgan alias, so the join is added whenever the generated
            // joins do not already contain it.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("PurchaseInvoice_MarketingOrgan"))
            {
                sbSql.Append(@" left join AA_MarketingOrgan_Ext as PurchaseInvoice_MarketingOrgan on PurchaseInvoice.idmarketingOrgan=PurchaseInvoice_MarketingOrgan.id");
            }

            string strWhereSql = string.Empty;
            //应该对SqlBuilder生成的总sql进行过滤
            strWhereSql = sqlResult.WhereSql;

            // Returns an empty string when no settle state was chosen. Otherwise it returns a
            // condition on PaymentInfo amounts, which is why PaymentInfo is joined inside this
            // branch only.
            string strSqlOption = GetOptionSql(dictOption);

            if (!string.IsNullOrEmpty(strSqlOption))
            {
                if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("PaymentInfo"))
                {
                    // GetSpecialTableExpression returns the PaymentInfo subquery, which yields one
                    // summed row per detail ID, so this left join adds payment totals without
                    // multiplying detail rows.
                    sbSql.Append(" left join " + GetSpecialTableExpression(dictOption, "PaymentInfo") + " PaymentInfo on PaymentInfo.voucherDetailID=PurchaseInvoice_b.Id ");
                }
                strWhereSql = strWhereSql + strSqlOption;
            }

            // Adds the marketing-organ condition taken from the search plan to the where text,
            // using the alias joined above.
            strWhereSql = ReportHelperUtil.GetChildMarketingOrganSql("PurchaseInvoice.IdmarketingOrgan", strWhereSql, this.sqlContext.SearchPlanInfo, "PurchaseInvoice_MarketingOrgan");
            sbSql.Append(strWhereSql);
            // The data-permission fragment is appended straight after the where text, so the
            // settle-state, marketing-organ and permission conditions all sit in one where clause.
            sbSql.Append(sqlResult.DataAuthSql);

            //这里是通过searchplan的参数isLaborCost的过滤,需要associate一下getsearchoption和getassociatesql的逻辑
            if (laborCost == "02")
            {
                // A labor-cost value of "02" keeps inventories with IsLaborCost 0 and "03" keeps
                // those with 1. Any other value adds nothing, including the empty string used when
                // the plan has no IsLaborCost item.
                sbSql.Append(" and Inventory.IsLaborCost=0 ");
            }
            else if (laborCost == "03")
            {
                sbSql.Append(" and Inventory.IsLaborCost=1 ");
            }
            // 根据分组项判断，这里使用关于是否【菜单分组】的属性，不能通过TReportControler.GetReportType(..)
            // 的结果判断，因为存在查询组合方案取消菜单分组采购发票明细表未取消菜单分组的情况
            if (this.sqlContext.ReportType == Ufida.T.EAP.ReportModel.ReportType.GroupReport)
            {
                // Group by depends on sqlContext.ReportType, while order by below depends on
                // isGrather from the report solution. The two can disagree, so a report can be
                // grouped here and still get an order by.
                sbSql.Append(" group by " + sqlResult.GroupBySql);
            }

            // Order by is applied only to non-grouped reports, where isGrather is "0".
            // GetSearchOption sets this key on both branches, so the indexer finds it.
            if (dictOption["isGrather"] == "0")
            {
                string strOrderBy = sqlResult.OrderBySql;

                if (!string.IsNullOrEmpty(strOrderBy))
                {
                    sbSql.Append(strOrderBy);
                }
            }

            return sbSql.ToString();
        }

        /// <summary>
        /// The sqlContext field is assigned before GetLeftJoinDictionary runs because
        /// GetSearchOption, called inside it, reads this.sqlContext for the report solution and
        /// search plan when the search is not a menu search.
        /// </summary>
        protected override ExecutionReportSqlContext InitReportSqlContext(Ufida.T.BAP.Base.Report.ReportQueryContext context)
        {
            // 处理关键字查询
            sqlContext = new ExecutionReportSqlContextBuilder(context).GenerateReportSqlContext();
            sqlContext.FieldsAndLeftTablesMappingInfo = GetLeftJoinDictionary(context, this.sqlContext);

            // Unsettled amount is the tax-inclusive amount minus the paid amount, with nulls
            // counted as 0. For example, OrigTaxAmount 500 and paymentorigamount 200 give 300, and
            // a line with no payment row gives 500. Both expressions need the PaymentInfo alias
            // from GetLeftJoinDictionary.
            sqlContext.SpecialFields.Add("UnOrigSettleAmount", "isnull(PurchaseInvoice_b.OrigTaxAmount,0)-isnull(PaymentInfo.paymentorigamount,0)");
            sqlContext.SpecialFields.Add("UnSettleAmount", "isnull(PurchaseInvoice_b.TaxAmount,0)-isnull(PaymentInfo.paymentamount,0)");
            // SubUnit reads its name from the ReportSubunitName join. That join excludes
            // single-unit records, so this column is null for them.
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            // SCMHelper builds the sub-quantity from the base unit and base quantity at account
            // quantity precision. The shrinkage variant below does the same from the shrinkage
            // columns.
            sqlContext.SpecialFields.Add("SubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "PurchaseInvoice_b.idbaseunit",
                                                           "PurchaseInvoice_b.BaseQuantity", "PurchaseInvoice_b.SubQuantity"));
            sqlContext.SpecialFields.Add("ShrinkageSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "PurchaseInvoice_b.idbaseunit",
                                               "PurchaseInvoice_b.ShrinkageBaseQuantity", "PurchaseInvoice_b.ShrinkageSubQuantity"));

            // Data-permission columns for this report; see GetDataAuthFieldMapping for which alias
            // each dimension needs.
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();

            return sqlContext;
        }

        #region IReportAssociate 成员
        // 通过报表固定关联查询取得关联查询的条件
        // 注意：
        // 　　如果固定关联查询的条件无法通过where之类的sql条件进行表达的时候，
        //    建议的方式是先取得一个符合条件的一个集合（比如一个ID集），然后在SQL里面使用in方式取得。
        //    In查询的最大项是1000，如果查询的结果超过1000的时候需要使用PartitionUtil进行分段查询
        public ReportAssociateResult ExecuteAssociate(Ufida.T.BAP.Base.Report.ReportQueryContext context)
        {
            // 处理关键字查询
            ReportSqlContext context1 = new ReportSqlContextBuilder<ReportSqlContext>(context).GenerateReportSqlContext();
            // The drill-through path builds its own ReportSqlContext instead of reusing sqlContext
            // and gives it the same join mapping. GetLeftJoinDictionary may still read
            // this.sqlContext inside GetSearchOption.
            context1.FieldsAndLeftTablesMappingInfo = GetLeftJoinDictionary(context, context1);

            ReportAssociateResult associateResult = new ReportAssociateResult();

            //执行报表关联的結果列表SQL，并返回
            string _sql = string.Empty;
            // GetAssociateDetailSql calls GetSearchOption first, which sets fromField from the
            // URL; GetAssociateWhereSql then reads that field. Only DetailIDSql is filled in the
            // result.
            _sql = GetAssociateDetailSql(context1.UserID, context.UrlString, context.ReportSearchType, context1, context);
            associateResult.DetailIDSql = _sql;

            return associateResult;
        }

        /// <summary>
        /// 取得登录到AopBase.Context的特殊字段的映射关系
        /// </summary>
        /// <param name="context">报表查询上下文</param>
        /// <param name="sqlContext">报表SQL上下文</param>
        /// <returns></returns>
        protected Dictionary<string, Dictionary<string, string>> GetLeftJoinDictionary(Ufida.T.BAP.Base.Report.ReportQueryContext context, ReportSqlContext sqlContext)
        {
            // Keys are table aliases. Each value describes the table or subquery, the join kind,
            // the parent aliases (comma separated when there are several), the join condition and
            // a flag. PurchaseInvoice_b is the only entry with join kind "from" and flag "True",
            // so every other alias hangs off it directly or through parents.
            Dictionary<string, Dictionary<string, string>> fieldsAndLeftTablesMappingInfo = new Dictionary<string, Dictionary<string, string>>();

            //因为需要分组（采购费用独立显示），所以需要from表
            fieldsAndLeftTablesMappingInfo["PurchaseInvoice_b"] = ReportSqlBuilder.GetLeftTableMapping("PU_PurchaseInvoice_b", " from", "", "", "True");
            // The header joins to its detail rows through idPurchaseInvoiceDTO; most header-level
            // lookups below use PurchaseInvoice as their parent.
            fieldsAndLeftTablesMappingInfo["PurchaseInvoice"] = ReportSqlBuilder.GetLeftTableMapping("PU_PurchaseInvoice ", " inner join", "PurchaseInvoice_b", "PurchaseInvoice_b.idPurchaseInvoiceDTO=PurchaseInvoice.id", "False");
            // Enum lookups are eap_EnumItem subqueries limited to one idEnum each and matched on
            // the stored item id.
            fieldsAndLeftTablesMappingInfo["InvoiceType"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='D1FB2FC6-D213-4FDC-A9CB-BBEB0934040A')", "left join", "PurchaseInvoice", "PurchaseInvoice.invoiceType=InvoiceType.id", "False");

            fieldsAndLeftTablesMappingInfo["Vendor"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner", "left join", "PurchaseInvoice", "PurchaseInvoice.idpartner=Vendor.id", "False");
            fieldsAndLeftTablesMappingInfo["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", "left join", "PurchaseInvoice", "PurchaseInvoice.iddepartment=Department.id", "False");
            fieldsAndLeftTablesMappingInfo["Person"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person", "left join", "PurchaseInvoice", "PurchaseInvoice.idClerk=Person.id", "False");
            // Currency and Inventory are inner joins, so whenever either alias is pulled into a
            // query, detail rows without a matching currency or inventory drop out.
            fieldsAndLeftTablesMappingInfo["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency", "inner join", "PurchaseInvoice", "PurchaseInvoice.idcurrency=Currency.id", "False");
            fieldsAndLeftTablesMappingInfo["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory", "inner join", "PurchaseInvoice_b", "PurchaseInvoice_b.idinventory=Inventory.id", "False");
            fieldsAndLeftTablesMappingInfo["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass", "left join", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "False");
            fieldsAndLeftTablesMappingInfo["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse", "left join", "PurchaseInvoice_b", "PurchaseInvoice_b.idwarehouse=Warehouse.id", "False");
            fieldsAndLeftTablesMappingInfo["Unit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit", "left join", "PurchaseInvoice_b", "PurchaseInvoice_b.idunit=Unit.id", "False");
            // AA_Unit is joined three times under separate aliases for the unit, sub-unit and base
            // unit, so each can be selected independently.
            fieldsAndLeftTablesMappingInfo["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit", "left join", "PurchaseInvoice_b", "PurchaseInvoice_b.idsubunit=SubUnit.id", "False");
            fieldsAndLeftTablesMappingInfo["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit", "left join", "PurchaseInvoice_b", "PurchaseInvoice_b.idbaseunit=BaseUnit.id", "False");
            fieldsAndLeftTablesMappingInfo["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "PurchaseInvoice_b", "PurchaseInvoice_b.idproject=Project.id", "false");
            //Brand要和InventoryBusinessID匹配, idBrand在businessflag字段中的索引是7, 厂牌在枚举中的ID
            fieldsAndLeftTablesMappingInfo["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");
            fieldsAndLeftTablesMappingInfo["VendorClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Vendor", "Vendor.idpartnerClass=VendorClass.id", "false");

            // InvoiceVendor joins the same partner column as Vendor under a separate alias; the
            // Vendor-based joins for class, district, salesman and sales department hang off
            // Vendor.
            fieldsAndLeftTablesMappingInfo["InvoiceVendor"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "PurchaseInvoice", "PurchaseInvoice.idpartner=InvoiceVendor.id", "false");
            fieldsAndLeftTablesMappingInfo["PartnerDistrict"] = ReportSqlBuilder.GetLeftTableMapping("AA_District  ", " left join ", "Vendor", "Vendor.iddistrict=PartnerDistrict.id", "false");

            fieldsAndLeftTablesMappingInfo["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' ) ", " left join ", "PurchaseInvoice", "PurchaseInvoice.VoucherState=State.id", "false");
            fieldsAndLeftTablesMappingInfo["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType", "left join", "PurchaseInvoice", "PurchaseInvoice.idbusinesstype=BusinessType.Id", "false"); //取枚举名称，用name
            fieldsAndLeftTablesMappingInfo["PayType"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='7572fbfd-e274-4ccb-af06-193931a486a9') ", " left join  ", "PurchaseInvoice", "PurchaseInvoice.PayType = PayType.id", "false"); //取枚举名称 ,用name
            fieldsAndLeftTablesMappingInfo["SettleState"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='713B5146-E7A0-4748-8D5E-1D7EEEA56D29' ) ", " left join ", "PurchaseInvoice", "PurchaseInvoice.settlestate=SettleState.id", "false"); //取枚举名称 ,用name 
            fieldsAndLeftTablesMappingInfo["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "Vendor", "Vendor.idSaleMan=SaleMan.id", "false");

            fieldsAndLeftTablesMappingInfo["SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "Vendor", "Vendor.Idsaledepartment=SaleDepartment.id", "false");

            fieldsAndLeftTablesMappingInfo["ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass", "left join", "Project", "project.idclass=ProjectClass.id", "false");


            // Unlike the other enum lookups, this one joins eap_EnumItem unfiltered and matches by
            // id alone.
            fieldsAndLeftTablesMappingInfo["PurchaseInvoiceDTO_PayType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join  ", "PurchaseInvoice", "PurchaseInvoice.PayType = PurchaseInvoiceDTO_PayType.id", "false");

            fieldsAndLeftTablesMappingInfo["PurchaseInvoice_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan", "left join", "PurchaseInvoice", "PurchaseInvoice.idmarketingOrgan=PurchaseInvoice_MarketingOrgan.id", "false");

            fieldsAndLeftTablesMappingInfo["CustomerType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "Vendor", "Vendor.CustomerType=CustomerType.id", "false");

            //菜单打开的报表从context中拿sqlwhere，查询条件从searchplan里拿hasAudit，解决刷新报表跟报表查询问题(sqlContext的searchplan跟报表查询一样)
            Dictionary<string, string> dictOption = GetSearchOption(sqlContext.UserID, context.UrlString, sqlContext.ReportSearchType, sqlContext);

            //暂时没有考虑跨期和没过账(没更新Hasaudit字段)的情况
            //关联款项类型 统一用一个视图（tmpInfo和target视图）或table（info表或视图）因为关键字会自动加左连接
            fieldsAndLeftTablesMappingInfo["PaymentTmpInfo"] = ReportSqlBuilder.GetLeftTableMapping(GetSpecialTableExpression(dictOption, "PaymentTmpInfo"), "left join", "PurchaseInvoice_b", "PaymentTmpInfo.voucherDetailId=PurchaseInvoice_b.Id", "false");
            // The three payment aliases use subqueries chosen by the hasAudit option computed just
            // above. Calling GetSearchOption there also sets fromField and sourceDetailId when the
            // query context carries a URL. Payment depends on both PaymentTmpInfo and
            // PurchaseInvoice_b.
            fieldsAndLeftTablesMappingInfo["Payment"] = ReportSqlBuilder.GetLeftTableMapping(GetSpecialTableExpression(dictOption, "Payment"), "left join", "PaymentTmpInfo,PurchaseInvoice_b", "Payment.Code=PaymentTmpInfo.paymentCode and Payment.voucherDetailId=PurchaseInvoice_b.Id", "false");
            // PaymentInfo is grouped by voucherDetailID, so each detail row matches at most one
            // PaymentInfo row.
            fieldsAndLeftTablesMappingInfo["PaymentInfo"] = ReportSqlBuilder.GetLeftTableMapping(GetSpecialTableExpression(dictOption, "PaymentInfo"), "left join", "PurchaseInvoice_b,Payment", "PaymentInfo.voucherDetailID=PurchaseInvoice_b.Id", "false");
            // GetSubUnit picks which Inventory unit column to follow. isSingleUnit!=1 keeps
            // single-unit records out of the sub-unit join.
            fieldsAndLeftTablesMappingInfo["ReportSubunitName"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "Left join", "PurchaseInvoice_b,Inventory,BaseUnit", "Inventory." + SCMHelper.GetSubUnit(sqlContext, DefaultUnit) + "=ReportSubunitName.id and ReportSubunitName.isSingleUnit!=1", "False");
            // The unit price row is matched on the same Inventory unit column as ReportSubunitName
            // and on the inventory id.
            fieldsAndLeftTablesMappingInfo["ReportSubunitPrice"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice", "left join", "PurchaseInvoice_b,Inventory,BaseUnit", "ReportSubunitPrice.idunit=Inventory." + SCMHelper.GetSubUnit(sqlContext, DefaultUnit) + "  and Inventory.id=ReportSubunitPrice.Idinventory", "false");

            return fieldsAndLeftTablesMappingInfo;
        }

        /// <summary>
        /// 取得查询选项：是否分组、hasAudit、结算状态、多级分组、排序以及联查信息
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="urlString"></param>
        /// <param name="reportSearchType"></param>
        /// <param name="sqlText"></param>
        /// <returns></returns>
        private Dictionary<string, string> GetSearchOption(object userId, string urlString, Ufida.T.BAP.Base.ReportSearchType reportSearchType, ReportSqlContext sqlText)
        {
            ServiceFactory.getService();
            SearchStyle searchStyle = SearchStyle.None;
            // Menu variants map to the same search style as their plain counterparts. Any other
            // search type leaves None, which sends the hasAudit and settle-state reads to the
            // sqlText branch below.
            switch (reportSearchType)
            {
                case Ufida.T.BAP.Base.ReportSearchType.QuickSearch:
                    searchStyle = SearchStyle.QuickSearch;
                    break;
                case Ufida.T.BAP.Base.ReportSearchType.SearchPlan:
                    searchStyle = SearchStyle.SearchPlan;
                    break;
                case Ufida.T.BAP.Base.ReportSearchType.MenuQuickSearch:
                    searchStyle = SearchStyle.QuickSearch;
                    break;
                case Ufida.T.BAP.Base.ReportSearchType.MenuSearchPlan:
                    searchStyle = SearchStyle.SearchPlan;
                    break;
            }

            ReportSolution reportSolution;
            GroupColumnInfoCollection groupColumnInfoCollection;
            // For menu searches the solution is loaded by report name and user, and the group
            // columns are derived from it. Otherwise both come from the this.sqlContext field, not
            // from the sqlText parameter.
            if (reportSearchType == Ufida.T.BAP.Base.ReportSearchType.MenuQuickSearch || reportSearchType == Ufida.T.BAP.Base.ReportSearchType.MenuSearchPlan)
            {
                reportSolution = TReportControler.GetReportSolutionFromName(currentReportName, userId);
                groupColumnInfoCollection = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(reportSolution);
            }
            else
            {
                reportSolution = sqlContext.ReportSolution;
                groupColumnInfoCollection = sqlContext.GroupColInfoCollection;
            }

            Dictionary<string, string> dict = new Dictionary<string, string>();
            Ufida.T.EAP.ReportModel.ReportType reportType = TReportControler.GetReportType(reportSolution, groupColumnInfoCollection.GroupColumnInfos);
            // isGrather is "1" for a group report and "0" otherwise; later code relies on it being
            // set on both branches.
            if (reportType == Ufida.T.EAP.ReportModel.ReportType.GroupReport)
            {
                dict["isGrather"] = "1";
            }
            else
            {
                dict["isGrather"] = "0";
            }

            // When the plan has no such item, hasAudit defaults to "0" and VoucherSettleState
            // defaults to empty. Empty makes GetOptionSql add no filter.
            if (searchStyle == SearchStyle.SearchPlan)
            {
                SearchPlanInfo searchPlanInfo;
                if (reportSearchType == Ufida.T.BAP.Base.ReportSearchType.MenuQuickSearch || reportSearchType == Ufida.T.BAP.Base.ReportSearchType.MenuSearchPlan)
                {
                    ISearchService searchService = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
                    // Menu opens have no plan in the context, so the user's current saved plan for
                    // this search name is fetched.
                    searchPlanInfo = searchService.GetCurrentSearchPlan(currentSearchName, SearchStyle.SearchPlan, userId.ToString());
                }
                else
                {
                    searchPlanInfo = sqlContext.SearchPlanInfo;
                }
                dict["hasAudit"] = searchPlanInfo.SearchPlanItems["hasAudit"] == null ? "0" : searchPlanInfo.SearchPlanItems["hasAudit"].BeginValue;
                dict["VoucherSettleState"] = searchPlanInfo.SearchPlanItems["PurchaseInvoice.SettleState"] == null ? string.Empty : searchPlanInfo.SearchPlanItems["PurchaseInvoice.SettleState"].BeginValue;
            }
            else
            {
                dict["hasAudit"] = sqlText.SearchPlanInfo.SearchPlanItems["hasAudit"] == null ? "0" : sqlText.SearchPlanInfo.SearchPlanItems["hasAudit"].BeginValue;
                dict["VoucherSettleState"] = sqlText.SearchPlanInfo.SearchPlanItems["PurchaseInvoice.SettleState"] == null ? string.Empty : sqlText.SearchPlanInfo.SearchPlanItems["PurchaseInvoice.SettleState"].BeginValue;
            }

            // Each flag is the lower-cased bool text, "true" or "false", showing whether that
            // column takes part in a multi-level group.
            dict["isDistrict"] = groupColumnInfoCollection.IsExistMutiLevelGroup("IDPartnerDistrict").ToString().ToLower();
            dict["isPartnerClass"] = groupColumnInfoCollection.IsExistMutiLevelGroup("IDVendorClass").ToString().ToLower();
            dict["isDepartment"] = groupColumnInfoCollection.IsExistMutiLevelGroup("IdDepartment").ToString().ToLower();
            dict["isInventoryClass"] = groupColumnInfoCollection.IsExistMutiLevelGroup("IDInventoryClass").ToString().ToLower();

            // The solution's column ordering is stored as SQL text in the dictionary.
            string orderBySql = TReportControler.GetReportColumnOrderBySQL(reportSolution);
            dict["sqlOrderBy"] = orderBySql;

            dict["isAssociate"] = "0";
            // When a URL is present, the parsed collection is kept on sqlText, and Iddetail and
            // FromField are copied into the sourceDetailId and fromField fields for the
            // drill-through methods. A missing parameter gives null.
            if (!string.IsNullOrEmpty(urlString))
            {
                dict["isAssociate"] = "1";
                sqlText.QueryString = HttpUtility.ParseQueryString(urlString);
                dict["Iddetail"] = sqlText.QueryString["Iddetail"];
                sourceDetailId = dict["Iddetail"];
                dict["FromField"] = sqlText.QueryString["FromField"];
                fromField = dict["FromField"];

                string groupSql = "";
                // Group filters are built only for grouped reports. Otherwise groupSql stays empty
                // and GetAssociateSql appends nothing for it.
                if (dict["isGrather"] == "1")
                {
                    groupSql = TransferUrlToSql(groupColumnInfoCollection.GroupColumnInfos, urlString);
                }
                dict["groupSql"] = groupSql;
            }
            return dict;
        }

        /// <summary>
        /// 从查询方案中拿hasAudit的值和查询临时视图和正式视图
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="tableAliasName"></param>
        /// <returns></returns>
        private string GetSpecialTableExpressionByView(Dictionary<string, string> dict, string tableAliasName)
        {
            // Maps a payment alias to a view name: hasAudit "1" selects the ByAudit views and any
            // other value the plain views. An alias not listed yields an empty string. The
            // hasAudit key is always present in dictionaries from GetSearchOption.
            var commandStr = "";
            var hasAudit = dict["hasAudit"];
            if (hasAudit == "1")
            {
                switch (tableAliasName)
                {
                    case "PaymentTmpInfo":
                        commandStr = "PU_InvoicePaymentTmpInfoByAudit_View";
                        break;
                    case "Payment":
                        commandStr = "PU_InvoicePaymentByAudit_View";
                        break;
                    case "PaymentInfo":
                        commandStr = "PU_InvoicePaymentInfoByAudit_View";
                        break;
                }
            }
            else
            {
                switch (tableAliasName)
                {
                    case "PaymentTmpInfo":
                        commandStr = "PU_InvoicePaymentTmpInfo_View";
                        break;
                    case "Payment":
                        commandStr = "PU_InvoicePayment_View";
                        break;
                    case "PaymentInfo":
                        commandStr = "PU_InvoicePaymentInfo_View";
                        break;
                }
            }
            return commandStr;
        }

        /// <summary>
        /// 从SQLContext中拿hasAudit的值和执行临时SQL并返回tmpInfo和target视图
        /// </summary>
        /// <param name="dict"></param>
        /// <param name="tableAliasName"></param>
        /// <returns></returns>
        private string GetSpecialTableExpression(Dictionary<string, string> dict, string tableAliasName)
        {
            // Same aliases as inline subqueries. PaymentTmpInfo takes the smallest payment code
            // per detail, Payment lists distinct payment headers per detail, and PaymentInfo sums
            // cash plus settle amounts per detail in both original and local currency. Any other
            // alias returns an empty string.
            var commandStr = "";
            var hasAudit = dict["hasAudit"];
            switch (tableAliasName)
            {
                case "PaymentTmpInfo":
                    commandStr = @"(
                            select min(F1.Code) as paymentCode,F2.voucherDetailId from ARAP_ReceivePayment F1,ARAP_ReceivePayment_b F2
                            where F1.Id=F2.idArapReceivePaymentDTO  
                            {hasAudit_ExecuteFlag} 
                            group by F2.voucherDetailId
                        )";
                    break;
                case "Payment":
                    commandStr = @"(
                             select distinct F1.Id as id,F1.code as Code,F2.voucherDetailId from ARAP_ReceivePayment F1,ARAP_ReceivePayment_b F2
                             where F1.Id=F2.idArapReceivePaymentDTO 
                             {hasAudit_ExecuteFlag}
                            )";
                    break;
                case "PaymentInfo":
                    commandStr = @"(
                              select sum(isnull(F2.OrigCashAmount,0)+isnull(F2.OrigSettleAmount,0)) paymentOrigAmount,sum(isnull(F2.CashAmount,0)+isnull(F2.SettleAmount,0)) paymentAmount,F2.voucherDetailID 
                              from ARAP_Detail F2 {hasAudit_ExecuteFlag1} 
                              group by F2.voucherDetailID
                            )";
                    break;
            }
            // "{hasAudit_ExecuteFlag}" is not a substring of "{hasAudit_ExecuteFlag1}", so each
            // Replace touches only its own marker. With hasAudit "1" no filter is added. Otherwise
            // one header voucher state is excluded, and only AuditFlag=1 rows are summed; that
            // marker brings its own where because the PaymentInfo template has none.
            if (hasAudit == "1")
            {
                commandStr = commandStr.Replace("{hasAudit_ExecuteFlag}", "");
                commandStr = commandStr.Replace("{hasAudit_ExecuteFlag1}", "");
            }
            else
            {
                commandStr = commandStr.Replace("{hasAudit_ExecuteFlag}", " and F1.VoucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1' ");
                commandStr = commandStr.Replace("{hasAudit_ExecuteFlag1}", " where F2.AuditFlag=1 ");
            }

            return commandStr;
        }

        private string GetOptionSql(Dictionary<string, string> dict)
        {
            string strSearchType = "";
            //菜单打开的报表从context中拿sqlwhere，查询条件从searchplan里拿hasAudit，解决刷新报表跟报表查询问题(sqlContext的searchplan跟报表查询一样)
            var strSqlSettleState = dict["VoucherSettleState"];
            // An empty settle state returns an empty string, which also tells callers not to join
            // PaymentInfo. Comparison uses absolute values, so credit invoices work the same way.
            // For example, OrigTaxAmount -800 with payment -300 gives 500, which passes the > 0
            // branch. A fully paid 800 against 800 gives 0, which only passes the <= 0 branch.
            if (!string.IsNullOrEmpty(strSqlSettleState))
            {
                // The match is case-insensitive and uses Contains, so a settle-state value holding
                // several ids matches when any of them is this one.
                if (strSqlSettleState.ToLower().Contains("03F167C8-4494-44EA-B6EB-ECB2539A85A0".ToLower()))
                {
                    strSearchType = " and ((abs(isnull(PurchaseInvoice_b.OrigTaxAmount,0)) - abs(isnull(PaymentInfo.paymentorigamount,0)))>0) ";
                }
                else
                {
                    strSearchType = " and ((abs(isnull(PurchaseInvoice_b.OrigTaxAmount,0)) - abs(isnull(PaymentInfo.paymentorigamount,0)))<=0) ";
                }
            }
            return strSearchType;
        }

        /// <summary>
        /// 将菜单打开的报表过滤条件转化成sql
        /// </summary>
        /// <param name="groupColumnInfoList"></param>
        /// <param name="QueryStr"></param>
        /// <returns></returns>
        public string TransferUrlToSql(IList<Ufida.T.EAP.ReportModel.GroupColumnInfo> groupColumnInfoList, string QueryStr)
        {
            // groupUrlInfo lists the field names the URL marks as group fields; the matching
            // values are read from the same parsed query string.
            NameValueCollection QueryString = HttpUtility.ParseQueryString(QueryStr);
            Dictionary<string, string> dict = new Dictionary<string, string>();
            string _where = "";

            string tempSql = "";
            string sqlSourceCode = "";
            IList<string> groupUrlInfo = ReportHelperUtil.GetUrlGroupInfo(QueryStr, "group");
            foreach (Ufida.T.EAP.ReportModel.GroupColumnInfo groupColumnInfo in groupColumnInfoList)
            {
                // Single-level group columns become direct equality conditions. Multi-level ones
                // are collected into dict for GetAssociateLevelSql. If two multi-level columns map
                // to the same SQL name, Dictionary.Add throws ArgumentException.
                if (groupUrlInfo.Contains(groupColumnInfo.FieldName))
                {
                    tempSql = "";
                    var queryStrVal = QueryString[groupColumnInfo.FieldName];
                    if (!groupColumnInfo.IsMutiLevelGroup)
                    {
                        if (string.IsNullOrEmpty(queryStrVal))
                        {
                            // A missing or empty URL value matches rows where the column is null
                            // or empty, by casting it to varchar and treating null as ''.
                            tempSql = " and isNull(cast(" + GetFieldSqlName(groupColumnInfo.FieldName) + " as varchar(100)),'') = '' ";
                        }
                        else
                        {
                            // Single quotes in the value are doubled before it is embedded, so a'b
                            // becomes 'a''b'.
                            tempSql = " and " + GetFieldSqlName(groupColumnInfo.FieldName) + "='" + queryStrVal.Replace("'", "''") + "' ";
                        }
                        _where = _where + tempSql;
                    }
                    else
                        dict.Add(GetFieldSqlName(groupColumnInfo.FieldName), QueryString[groupColumnInfo.FieldName]);
                }
            }

            // Conditions for multi-level group columns are appended after the single-level ones.
            sqlSourceCode = ReportHelperUtil.GetAssociateLevelSql(dict);
            _where = _where + sqlSourceCode;

            //记录取消菜单分组联查的报表明细，如果不是点了菜单分组出来的报表，_where会为空，返回一空串
            var executedWhere = "";
            // The single-level fragments begin with " and ", so Remove(1, 3) strips the first
            // "and" after the leading space; " and vendor.id='x' " becomes "  vendor.id='x' ".
            // When nothing was added, the empty string is returned.
            if (_where.Length > 1)
                executedWhere = _where.Remove(1, 3);
            return executedWhere;
        }

        public string GetAssociateDetailSql(object userId, string urlString, Ufida.T.BAP.Base.ReportSearchType reportSearchType, Ufida.T.BAP.BusinessApplication.Report.ReportSqlContext sqlContext, Ufida.T.BAP.Base.Report.ReportQueryContext context)
        {
            //执行报表关联的結果列表SQL
            IList<string> Ids = new List<string>();
            // GetAssociateDetailIds runs GetSearchOption, which sets the fromField field. That
            // field is passed on the next line, so these two calls must keep this order.
            Ids = GetAssociateDetailIds(userId, urlString, reportSearchType, sqlContext);
            string _sql = GetAssociateWhereSql(fromField, Ids, sqlContext, context);

            return _sql;
        }

        #region IReportAssociate 成员
        public IList<string> GetAssociateDetailIds(object userId, string urlString, Ufida.T.BAP.Base.ReportSearchType reportSearchType, ReportSqlContext sqlText)
        {
            // Returns either the single clicked detail ID or all detail IDs matched by the grouped
            // query.
            IList<string> Ids = new List<string>();

            //菜单打开的报表从context中拿sqlwhere，查询条件从searchplan里拿hasAudit，解决刷新报表跟报表查询问题(sqlContext的searchplan跟报表查询一样)
            Dictionary<string, string> dictOption = GetSearchOption(userId, urlString, reportSearchType, sqlText);
            // An empty query means a non-grouped report. The clicked row is then the only detail,
            // so the Iddetail value taken from the URL is returned.
            string _sql = GetAssociateSql(dictOption, userId, urlString, reportSearchType, sqlText);
            if (string.IsNullOrEmpty(_sql))
            {
                Ids.Add(sourceDetailId);
                return Ids;
            }

            // Runs the ID query and reads the IdpuInvoiceDetail column into a list of strings.
            DBSession session = DBSessionFactory.getDBSession();
            UFTable table = session.findTable(_sql);
            Ids = ReportHelperUtil.ConvertList(table, "IdpuInvoiceDetail");
            return Ids;
        }
        /// <summary>
        /// 从菜单打开的报表的querystring得到所打开的报表的明细集的sql(和GetSearchOption有部分逻辑雷同)
        /// </summary>
        /// <returns></returns>
        private string GetAssociateSql(Dictionary<string, string> dict, object userId, string urlString, Ufida.T.BAP.Base.ReportSearchType reportSearchType,
            ReportSqlContext sqlText)
        {
            string _sql = string.Empty;

            // The where text and option filter are computed before the early return, from the same
            // context the report used.
            var strWhereSql = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetWhereSql(sqlText);
            string strSqlOption = GetOptionSql(dict);

            // Only grouped reports need an ID lookup, because one grouped row can stand for many
            // detail lines.
            if (dict["isGrather"] == "0")
            {
                return _sql;
            }

            // Starts from the header joined to its details, using the aliases PurchaseInvoice and
            // PurchaseInvoice_b that the where text and filters refer to.
            _sql = "select PurchaseInvoice_b.Id as IdpuInvoiceDetail from PU_PurchaseInvoice PurchaseInvoice left join PU_PurchaseInvoice_b PurchaseInvoice_b on PurchaseInvoice.id=PurchaseInvoice_b.idPurchaseInvoiceDTO";

            //这里是通过searchplan的参数isLaborCost的过滤,需要associate一下getsearchoption和getassociatesql的逻辑
            string laborCost = string.Empty;
            if (sqlText.SearchPlanInfo.SearchPlanItems["IsLaborCost"] != null)
            {
                laborCost = sqlText.SearchPlanInfo.SearchPlanItems["IsLaborCost"].BeginValue;
            }
            // Same labor-cost handling as GetReportSql, but the Inventory alias is always joined
            // here because this query has no generated joins.
            if (laborCost == "02" || laborCost == "03")
            {
                _sql = _sql + @" inner join AA_Inventory as Inventory on Inventory.id=PurchaseInvoice_b.idinventory ";
            }

            // The settle-state filter needs PaymentInfo, so the subquery is joined only when there
            // is a filter, as in GetReportSql.
            if (!string.IsNullOrEmpty(strSqlOption))
            {
                _sql = _sql + " left join " + GetSpecialTableExpression(dict, "PaymentInfo") + " PaymentInfo on PaymentInfo.voucherDetailID=PurchaseInvoice_b.Id ";
                _sql = _sql + " " + strWhereSql + strSqlOption;
            }
            else
            {
                _sql = _sql + " " + strWhereSql;
            }

            string groupSql;
            // TryGetValue is used because groupSql exists only when a URL was given.
            if (dict.TryGetValue("groupSql", out groupSql) && !string.IsNullOrEmpty(groupSql))
            {
                _sql = _sql + " and " + groupSql;
            }

            //这里是通过searchplan的参数isLaborCost的过滤,需要associate一下getsearchoption和getassociatesql的逻辑
            if (sqlText.SearchPlanInfo.SearchPlanItems["IsLaborCost"] != null)
            {
                // "02" keeps IsLaborCost 0 and "03" keeps IsLaborCost 1, matching GetReportSql so
                // that drill-through covers the same rows.
                if (laborCost == "02")
                {
                    _sql += " and Inventory.IsLaborCost=0 ";
                }
                else if (laborCost == "03")
                {
                    _sql += " and Inventory.IsLaborCost=1 ";
                }
            }

            return _sql;
        }


        /// <summary>
        /// Matching is case-insensitive. Free-item fields are qualified with the detail alias in
        /// their original case. Listed id fields map to the id of their joined alias, and any other
        /// name is returned unchanged, so it must already be a usable column expression.
        /// </summary>
        private string GetFieldSqlName(string fieldName)
        {
            if (fieldName.ToLower().Contains("freeitem"))
            {
                return "PurchaseInvoice_b." + fieldName;
            }
            switch (fieldName.ToLower())
            {
                case "idpartnerdistrict":
                    return "partnerdistrict.id";
                case "idvendorclass":
                    return "vendorclass.id";
                case "idvendor":
                    return "vendor.id";
                case "iddepartment":
                    return "department.id";
                case "idperson":
                    return "person.id";
                case "idproject":
                    return "project.id";
                case "idinvoicevendor":
                    return "invoicevendor.id";
                case "idinventoryclass":
                    return "inventoryclass.id";
                case "idinventory":
                    return "inventory.id";
                case "idwarehouse":
                    return "warehouse.id";
                case "idcurrency":
                    return "currency.id";
                default:
                    return fieldName;
            }
        }

        public string GetAssociateWhereSql(string fromField, IList<string> Ids, ReportSqlContext sqlContext, Ufida.T.BAP.Base.Report.ReportQueryContext context)
        {
            string _cmdWhere = "";
            string _cmd = "";
            //数量字段，子表链表
            if (ReportHelperUtil.HasValue(fromField, @"Quantity,SubQuantity,BaseQuantity"))
            {
                // Quantity fields query the source relation table and convert the detail ID to
                // varchar(36) before the {0} condition. The marketing-organ conditions are then
                // appended to the command.
                _cmd = @" select DISTINCT F3.idPurchaseInvoiceDetailDTO from PU_PurchaseInvoice_SourceRelation F3 where convert(varchar(36),F3.idPurchaseInvoiceDetailDTO) {0}";

                _cmd = ReportHelperUtil.GetChildMarketingOrganSql("PurchaseInvoice.IdmarketingOrgan", _cmd, sqlContext.SearchPlanInfo, "PurchaseInvoice_MarketingOrgan");
                _cmd += ReportHelperUtil.GetMarketingOrganEndnodeID(context, "PurchaseInvoice_MarketingOrgan");
            }
            //金额字段，子表链表
            else if (ReportHelperUtil.HasValue(fromField, @"OrigSettleAmount,SettleAmount"))
            {
                // Amount fields use the same relation table but compare the detail ID without
                // conversion.
                _cmd = @" select DISTINCT F3.idPurchaseInvoiceDetailDTO from PU_PurchaseInvoice_SourceRelation F3 where F3.idPurchaseInvoiceDetailDTO {0}";
            }
            else
            {
                // A field in neither list stops the drill-through with business error PU0130.
                throw new BusinessException("PU0130");
            }

            // ReplaceCmdWhere fills the {0} placeholder with a condition built from the detail
            // IDs.
            _cmdWhere = ReportHelperUtil.ReplaceCmdWhere(_cmd, Ids);

            return _cmdWhere;
        }
        #endregion
        #endregion
    }
}
