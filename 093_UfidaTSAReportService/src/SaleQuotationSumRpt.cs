/*
 * Builds the SQL for a summary report over sales quotation detail lines and supplies the
 * drill-through query for it. InitReportSqlContext sets up the shared sqlContext first: it adds
 * unit and price join mappings, column substitutions that turn null amounts into zero, and the
 * data-permission column map. GetLeftJoinDictionary maps each table alias to its table and its
 * parent alias. GetReportSql then joins the quotation header, inventory and per-line sales order
 * totals onto the generated select and join text, and adds the option, marketing-organ,
 * retail-customer and permission filters before grouping. ExecuteAssociate rebuilds the context
 * and returns SQL that selects only the matching detail line ids.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DBLayer;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.Util;
using Ufida.T.AA.DTO;
using Ufida.T.SA.DTO;
using Ufida.T.BAP.Base.Report;
using Ufida.T.SCM.Base;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.BusinessApplication.Report.Sum;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售报价汇总表
    /// </summary>
    public class SaleQuotationSumRpt : SumReportTemplateBase, IReportAssociate
    {
        #region 公用参数定义与校验方法
        /// <summary>
        /// Unit column name passed to SCMHelper, which picks the inventory sub-unit used for
        /// converted quantities and the unit name and price joins.
        /// </summary>
        private string DefaultUnit = "idUnitBySale";
        // 数量精度
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;
        // 销售订单[单据类型]
        private const string saleOrderTypeID = "DD4F2C12-2BA7-4A04-9E4D-4F5D42A0C193";
        // 销售报价[单据类型]
        private const string saleQuotationTypeID = "25B8AD19-F0CD-4F7A-A845-4D76A547BBAD";
        // 无效[单据状态]
        private const string unAuditStateID = "D6C5E975-900D-40D3-AEF0-5D189D230FB1";
        #endregion

        #region 汇总表重载
        /// <summary>
        /// 获取报表sql
        /// </summary>
        /// <param name="sqlResult"></param>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            //主体部分Sql
            StringBuilder reportSql = new StringBuilder("select ");
            // The select text is followed directly by the generated joins, so all the extra joins
            // below go after the base class's join list.
            reportSql.Append(sqlResult.SelectSql);
            // The check below lowercases JoinSql, so any existing reference to the alias, such as
            // "SaleQuotation.idcustomer", counts. In that case the header is already joined, and
            // adding it again would declare the alias twice.
            reportSql.Append(sqlResult.JoinSql);
            //关联表单销售报价的表报价信息
            if (!sqlResult.JoinSql.ToLower().Contains("salequotation."))
            {
                reportSql.Append(" left join SA_SaleQuotation SaleQuotation on SaleQuotation.id=SaleQuotationDetailDTO.idSaleQuotationdto ");
            }


            if (!sqlResult.JoinSql.ToLower().Contains("SA_SaleOrder_SourceRelation"))
            {
                // Sums the base and converted quantities of all sales order lines sourced from
                // each quotation line, giving one row per source line. For example, two order
                // lines of 3 and 5 taken from one quotation line join as a single row of 8, so the
                // quotation line is not repeated in the totals.
                reportSql.AppendLine(@" left join (select SO_SR.sourceVoucherDetailId,sum(SO_SR.baseQuantity) as baseQuantity,sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, @"BaseUnit", @"SO_SR.idbaseunit", "SO_SR.basequantity", "SO_SR.subquantity") + @") as subQuantity 
                                    from SA_SaleOrder_SourceRelation SO_SR left join SA_SaleOrder_b SO_b on SO_SR.idSaleOrderDetailDTO=SO_b.id " + SCMHelper.GetSourceRelationBySubUnitJoinSql(sqlContext, this.DefaultUnit, "SO_b") + @" 
                                group by SO_SR.sourceVoucherDetailId ) as SaleOrderSourceRelation on SaleOrderSourceRelation.sourceVoucherDetailId=SaleQuotationDetailDTO.id");
            }
            // Inventory is joined here unless the context already holds it, because the option
            // filter and the sub-unit mappings refer to the Inventory alias.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Inventory"))
            {
                // With an inner join, quotation lines whose inventory has no matching row are left
                // out of the report.
                reportSql.AppendLine(" inner join AA_Inventory as Inventory on SaleQuotationDetailDTO.idinventory=Inventory.id ");
            }
            // SASqlHelper.SetJoin runs after every join above is in place, so it sees the complete
            // join text.
            reportSql = SASqlHelper.SetJoin(sqlResult, reportSql, "SaleQuotationDetailDTO");


            //选项Sql
            Dictionary<string, string> OptionDict = GetSearchOption(this.sqlContext.UserID, sqlResult.WhereSql, sqlContext.ReportSearchType);
            // Yields an empty string unless the cost option was set to 02 or 03.
            string OptionSql = GetOptionSql(OptionDict);
            if (!string.IsNullOrEmpty(OptionSql))
            {
                // Appending " and " requires WhereSql to already hold a where clause. Appending it
                // to empty text would produce invalid SQL.
                sqlResult.WhereSql = sqlResult.WhereSql + " and " + OptionSql;
            }
            //获取营销组织所有下级组织
            sqlResult.WhereSql = SASqlHelper.GetChildMarketingOrganSql("SaleQuotation.IdMarketingOrgan", sqlResult.WhereSql, sqlContext.SearchPlanInfo); ;
            // The marketing-organ condition is applied to WhereSql before it is written, so the
            // filter also takes in the chosen organ's subordinate organs.
            reportSql.Append(sqlResult.WhereSql);


            //SetWhereSum处理
            reportSql = SASqlHelper.SetWhereSum(this.sqlContext, reportSql);
            //处理零售客户
            if (sqlContext.SearchPlanItems["ContainRetailCustomer"] != null)
            {
                // The plan item is null when the search plan has no such field, and then no retail
                // filter is added.
                string beginValue = sqlContext.SearchPlanItems["ContainRetailCustomer"].BeginValue;

                string ContainRetailCustomerWhere = string.Empty;
                // Any value other than "1", including a null BeginValue, removes quotations whose
                // customer has SellCustomer=1. Only "1" keeps retail customers in the report.
                if (!"1".Equals(beginValue))
                {
                    ContainRetailCustomerWhere = " AND ( not exists  (select id from aa_partner where SellCustomer=1 and SaleQuotation.idcustomer = aa_partner.id) )";
                    // This filter must come after the where text and before the group by, because
                    // it starts with AND and extends the existing conditions.
                    reportSql.Append(ContainRetailCustomerWhere);
                }
            }
            //数据权限
            reportSql.Append(sqlResult.DataAuthSql);
            // The group by is always appended, so GroupBySql must be non-empty or the statement
            // ends with a bare "group by".
            reportSql.Append(" group by " + sqlResult.GroupBySql);

            reportSql.Append(sqlResult.OrderBySql);
            // The string replacements below work on the whole finished statement, so they change
            // matching text wherever it appears in it.
            string reportSqlResult = reportSql.ToString();
            if (reportSqlResult.Contains("isNull(cast(SaleQuotationDetailDTO.FreeItem2 as varchar(100)),'')"))
            {
                reportSqlResult = reportSqlResult.Replace(@"isNull(cast(SaleQuotationDetailDTO.FreeItem2 as varchar(100)),'')", @" and isNull(cast(SaleQuotationDetailDTO.FreeItem2 as varchar(100)),'') ");
            }
            if (reportSqlResult.Contains("isNull(cast(SaleQuotationDetailDTO.pubuserdefnvc1 as varchar(100)),'') = ''"))
            {
                reportSqlResult = reportSqlResult.Replace(@"isNull(cast(SaleQuotationDetailDTO.pubuserdefnvc1 as varchar(100)),'') = ''", @" and isNull(cast(SaleQuotationDetailDTO.pubuserdefnvc1 as varchar(100)),'') = '') ");
            }
            // Moves the project join from the header's project to the detail line's project. This
            // matches the SaleQuotation_Project mapping in GetLeftJoinDictionary.
            if (reportSqlResult.Contains("left join  AA_Project  as SaleQuotation_Project on SaleQuotation.IDProject=SaleQuotation_Project.id"))
            {
                reportSqlResult = reportSqlResult.Replace(@"left join  AA_Project  as SaleQuotation_Project on SaleQuotation.IDProject=SaleQuotation_Project.id", @"left join  AA_Project  as SaleQuotation_Project on SaleQuotationDetailDTO.IDProject=SaleQuotation_Project.id");
            }
            // Returns the SQL with the replacements above applied.
            return reportSqlResult;
        }
        /// <summary>
        /// sqlContext初始化
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // The base call builds the context first; the entries below are added onto it, and the
            // base builder reads them when it expands the report's fields.
            base.InitReportSqlContext(c);
            this.sqlContext = (SumReportSqlContext)this.sqlContext;
            //用于联接计量单位表
            this.sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitName", ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "Left join", "SaleQuotationDetailDTO,Inventory,BaseUnit", "inventory." + SCMHelper.GetSubUnit(this.sqlContext, this.DefaultUnit) + "=ReportSubunitName.id and ReportSubunitName.isSingleUnit!=1", "False"));
            //用于联接销售单价表
            this.sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitPrice", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice", "left join", "SaleQuotationDetailDTO,Inventory,BaseUnit", "ReportSubunitPrice.idunit=inventory." + SCMHelper.GetSubUnit(this.sqlContext, this.DefaultUnit) + "  and inventory.id=ReportSubunitPrice.Idinventory", "false"));
            //用于替换表的不同字段
            this.sqlContext.SpecialFields.Add("ExchangeRate", "isnull(" + "SaleQuotation.ExchangeRate,0)"); //汇率
            //数量：转换为换算单位数量
            this.sqlContext.SpecialFields.Add("SubQuantity", "isnull(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "SaleQuotationDetailDTO.idbaseunit", "SaleQuotationDetailDTO.basequantity", "SaleQuotationDetailDTO.subquantity") + ",0)");
            //换算单位名
            this.sqlContext.SpecialFields.Add("subunitname", "ReportSubunitName.name");
            //金额
            this.sqlContext.SpecialFields.Add("OrigDiscountAmount", "isnull(SaleQuotationDetailDTO.OrigDiscountAmount,0)");
            this.sqlContext.SpecialFields.Add("OrigTax", "isnull(SaleQuotationDetailDTO.OrigTax,0)");
            this.sqlContext.SpecialFields.Add("OrigTaxAmount", "isnull(SaleQuotationDetailDTO.OrigTaxAmount,0)");
            this.sqlContext.SpecialFields.Add("OrigDiscount", "isnull(SaleQuotationDetailDTO.OrigDiscount,0)");
            this.sqlContext.SpecialFields.Add("DiscountAmount", "isnull(SaleQuotationDetailDTO.DiscountAmount,0)");
            this.sqlContext.SpecialFields.Add("Tax", "isnull(SaleQuotationDetailDTO.Tax,0)");
            this.sqlContext.SpecialFields.Add("TaxAmount", "isnull(SaleQuotationDetailDTO.TaxAmount,0)");
            this.sqlContext.SpecialFields.Add("Discount", "isnull(SaleQuotationDetailDTO.Discount,0)");
            // Reads the aggregated subquery from GetReportSql. A quotation line with no sales
            // order yields 0 here instead of null.
            this.sqlContext.SpecialFields.Add("SaleOrderIssueQuantity", "isnull(SaleOrderSourceRelation.baseQuantity,0)");
            this.sqlContext.SpecialFields.Add("SaleOrderIssueQuantity2", "isnull(SaleOrderSourceRelation.subQuantity,0)");
            // The permission map is set last, on the context that GetReportSql later reads.
            this.sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return this.sqlContext;
        }
        #endregion

        #region 辅助方法
        /// <summary>
        /// 关联查询
        /// </summary>
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            //关联查询
            base.InitReportSqlContext(c);
            // The drill-through builds only a where clause from the context, not the full summary
            // statement.
            this.sqlContext = (SumReportSqlContext)this.sqlContext;
            //查询条件
            string where = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetWhereSql(sqlContext);
            where = ReplaceMarketingOrganWhere(where, sqlContext.SearchPlanInfo);
            where = SASqlHelper.GetChildMarketingOrganSqlByLink("SaleQuotation.IdMarketingOrgan", where, sqlContext.SearchPlanInfo, "Sa_SaleQuotation", "SaleQuotationDetailDTO.idSaleQuotationDTO = Sa_SaleQuotation.id");

            // The header is joined under its table name Sa_SaleQuotation, not under the
            // SaleQuotation alias the summary uses.
            string DetailIDSql = "select SaleQuotationDetailDTO.id from Sa_SaleQuotation_b SaleQuotationDetailDTO left join Sa_SaleQuotation on SaleQuotationDetailDTO.idSaleQuotationDTO = Sa_SaleQuotation.id " + where;
            ReportAssociateResult arr = new ReportAssociateResult();
            // Only DetailIDSql is filled; the result's other members keep their defaults.
            arr.DetailIDSql = DetailIDSql;
            return arr;
        }

        /// <summary>
        /// 查询条件替换-仅适用于营销组织快速查询条件的替换上级营销组织
        /// </summary>
        /// <param name="where"></param>
        /// <returns></returns>
        private string ReplaceMarketingOrganWhere(string where, SearchPlanInfo searchPlanInfo)
        {
            where = SASqlHelper.GetChildMarketingOrganSql("SaleQuotation.IdMarketingOrgan", where, searchPlanInfo);
            // Returns the where text as rewritten by the helper for the given search plan.
            return where;
        }
        /// <summary>
        /// 表关联字典
        /// </summary>
        /// <returns></returns>
        protected override Dictionary<string, Dictionary<string, string>> GetLeftJoinDictionary()
        {
            Dictionary<string, Dictionary<string, string>> dict = new Dictionary<string, Dictionary<string, string>>();
            // The detail table is the root of the join tree: it is placed with " from" and has no
            // parent alias.
            dict["SaleQuotationDetailDTO"] = ReportSqlBuilder.GetLeftTableMapping("Sa_SaleQuotation_b", " from", "", "", "true");
            // The header is inner joined, so a detail line without its header never appears.
            dict["SaleQuotation"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleQuotation", " Inner join ", "SaleQuotationDetailDTO", "SaleQuotationDetailDTO.idSaleQuotationDTO=SaleQuotation.id", "false");
            dict["SaleQuotation_Customer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", " left join ", "SaleQuotation", "SaleQuotation.idcustomer=SaleQuotation_Customer.id", "false");
            dict["SaleQuotation_Customer_PartnerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "SaleQuotation_Customer", "SaleQuotation_Customer.idpartnerclass=SaleQuotation_Customer_PartnerClass.id", "false");
            dict["SaleQuotation_Customer_District"] = ReportSqlBuilder.GetLeftTableMapping("AA_District ", " left join ", "SaleQuotation_Customer", "SaleQuotation_Customer.iddistrict=SaleQuotation_Customer_District.id", "false");
            dict["SaleQuotation_Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "SaleQuotation", "SaleQuotation.iddepartment=SaleQuotation_Department.id", "false");
            dict["SaleQuotation_Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "SaleQuotation", "SaleQuotation.idclerk=SaleQuotation_Clerk.id", "false");
            dict["SaleQuotation_Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project ", " left join ", "SaleQuotationDetailDTO", "SaleQuotationDetailDTO.IDProject=SaleQuotation_Project.id", "false");
            dict["SaleQuotation_Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency ", " left join ", "SaleQuotation", "SaleQuotation.idcurrency=SaleQuotation_Currency.id", "false");
            dict["SaleQuotation_VoucherState"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", "left join", "SaleQuotation", "SaleQuotation.voucherState=SaleQuotation_VoucherState.id", "False");
            // The third argument names the parent alias each join hangs from.
            // Inventory_InventoryClass, for example, needs Inventory, which in turn needs
            // SaleQuotationDetailDTO.
            dict["Inventory"] = ReportSqlBuilder.GetLeftTableMapping(@"AA_Inventory ", "left join", "SaleQuotationDetailDTO", @"SaleQuotationDetailDTO.idInventory=Inventory.id", "False");
            dict["Inventory_InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping(@"AA_InventoryClass ", "left join", "Inventory", @"Inventory.idinventoryclass=Inventory_InventoryClass.id", "False");
            dict["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping(@"AA_Unit ", "left join", "SaleQuotationDetailDTO", @"SaleQuotationDetailDTO.idbaseunit=BaseUnit.id", "False"); ;
            // SubUnit uses the line's own sub-unit id, while ReportSubunitName in
            // InitReportSqlContext uses the inventory's sub-unit for the sales unit.
            dict["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping(@"AA_Unit ", "left join", "SaleQuotationDetailDTO", @"SaleQuotationDetailDTO.idsubunit=SubUnit.id", "False"); ;
            dict["SaleQuotation_Department"] = ReportSqlBuilder.GetLeftTableMapping(@"AA_Department ", "left join", "SaleQuotation", @"SaleQuotation.iddepartment=SaleQuotation_Department.id", "False");
            dict["SaleQuotation_Customer_SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping(@"AA_Department ", "left join", @"SaleQuotation_Customer", @"SaleQuotation_Customer.idSaleDepartment=SaleQuotation_Customer_SaleDepartment.id", "False");
            dict["SaleQuotation_Customer_SaleMan"] = ReportSqlBuilder.GetLeftTableMapping(@"AA_Person ", "left join", @"SaleQuotation_Customer", @"SaleQuotation_Customer.idSaleMan=SaleQuotation_Customer_SaleMan.id", "False");
            dict["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType ", " left join ", "SaleQuotationDetailDTO", "SaleQuotationDetailDTO.idsourcevouchertype=SourceVoucherType.id", "false");
            // Project and its class join from the detail line's project id, separate from the
            // SaleQuotation_Project alias.
            dict["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idClass=Project_ProjectClass.id", "false");
            dict["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project ", " left join ", "SaleQuotationDetailDTO", "SaleQuotationDetailDTO.idproject=Project.id", "false");
            //产品线
            dict["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");
            // Restricts eap_EnumItem to one enum, so each flag id matches a single item row.
            dict["TransactionFlag"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='f084d6ad-7621-4194-b5b4-a267eef03d6b')", " left join ", "SaleQuotation", "TransactionFlag.ID=SaleQuotation.transactionFlag", "false");
            // An inner join: when this alias is used, quotations whose marketing organ has no row
            // are dropped.
            dict["SaleQuotation_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan ", " Inner join ", "SaleQuotation", "SaleQuotation.IdmarketingOrgan=SaleQuotation_MarketingOrgan.id", "false");
            dict["CustomerType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleQuotation_Customer", "SaleQuotation_Customer.CustomerType=CustomerType.id", "false");
            return dict;
        }

        /// <summary>
        /// 数据权限转化器，对应各个数据权限所对应业务数据id所在的sql字段名
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Each key names a permission entity type, and its value is the column that holds that
            // entity's id in the report SQL.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["DepartmentDTO"] = "SaleQuotation.iddepartment";
            dict["InventoryDTO"] = "SaleQuotationDetailDTO.idinventory";
            dict["PersonDTO"] = "SaleQuotation.idclerk";
            dict["PartnerDTO"] = "SaleQuotation.idcustomer";
            dict["ProjectDTO"] = "SaleQuotationDetailDTO.idproject";
            return dict;
        }

        /// <summary>
        /// 获取查询方案选项
        /// </summary>
        /// <param name="userId">userId</param>
        /// <param name="urlString">查询条件</param>
        /// <returns>Dictionary<string, string></returns>
        private Dictionary<string, string> GetSearchOption(object userId, string urlString, ReportSearchType reportSearchType)
        {
            //实例化
            Dictionary<string, string> OptionDict = new Dictionary<string, string>();
            //是否含税成本
            if (sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"] != null)
            {
                // Only the isLaborCost item is copied. A plan without it gives an empty
                // dictionary.
                OptionDict["isLaborCost"] = sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"].BeginValue;
            }
            return OptionDict;
        }

        /// <summary>
        /// 例子：set @isAddVoucheDateColumn=1 if(@isAddVoucheDateColumn>0) select 单据日期字段 from DemoTable End 
        /// </summary>
        /// <param name="dict">OptionDict</param>
        /// <returns>string</returns>
        private string GetOptionSql(Dictionary<string, string> dict)
        {
            // Builds a condition fragment without a leading "and"; GetReportSql adds one when the
            // result is not empty.
            string sql = string.Empty;

            //是否含税成本
            if (dict.ContainsKey("isLaborCost"))
            {
                string value = dict["isLaborCost"];
                if (sql.Length > 0)
                {
                    sql = sql + " and ";
                }

                // 01 adds nothing, 02 keeps inventory with isLaborCost=0, and 03 keeps inventory
                // with isLaborCost=1. Any other value also adds nothing.
                if (value == @"01")//不限
                {
                }
                else if (value == @"02")
                {
                    sql = sql + @" Inventory.isLaborCost=0 ";
                }
                else if (value == @"03")
                {
                    sql = sql + @" Inventory.isLaborCost=1 ";
                }
            }
            // For example, value "03" returns " Inventory.isLaborCost=1 ", which then relies on
            // the Inventory join made in GetReportSql.
            return sql;
        }
        #endregion
    }
}
