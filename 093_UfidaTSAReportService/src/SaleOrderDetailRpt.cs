/*
 * Builds the SQL text for the sales order detail report by overriding the report template base
 * class. GetLeftJoinDictionary supplies the map from alias to table and join. InitReportSqlContext
 * prepares hidden fields, an optional order-state literal and the data-permission column mapping.
 * GetReportSql then assembles the select list, joins, where clause, data-permission text and
 * order-by, in that order. In associated searches the where clause is an id subquery returned by
 * the IReportAssociate service; otherwise it comes from the search plan plus extra filters.
 * GetOptionSql turns search options that are not table columns into conditions, and
 * ExecuteAssociate lets another report ask this one for a detail-id subquery.
 */
#region 命名空间引用
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Report.Model;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Util;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.EAP.DTOPersister.Query;
using Ufida.T.BAP.BusinessApplication.Report.Template;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Privilege.Interface;
using System.Data.Common;
using System.Data.SqlClient;

#endregion

namespace Ufida.T.SA.Report.Service
{
    #region 销售报表
    /// <summary>
    /// 销售订单明细表
    /// </summary>
    public class SaleOrderDetailRpt : DetailReportTemplateBase, IReportAssociate
    {
        private const string currentReportName = "SA_SaleOrderDetailRpt";
        private const string currentSearchName = "SA_SaleOrderDetailRpt";
        /// <summary>
        /// Fragments are appended in a fixed order: select, joins, where, data permission, order
        /// by. The string replacements at the end therefore act on the complete statement,
        /// including text produced by helpers and by the association service.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sb = new StringBuilder("select ");
            sb.Append(sqlResult.SelectSql);
            // The word-boundary regex checks whether the select list already exposes the order
            // header id. For example, a select list containing "SaleOrder.id" gets only
            // ",SaleOrderDetailDTO.id detailID". A list without it also gets "SaleOrder.id
            // voucherID", so every row carries the header id.
            if(Regex.IsMatch(sb.ToString(), @"\bSaleOrder\.id\b"))
            {
                sb.Append(",SaleOrderDetailDTO.id detailID");
            }
            else
            {
                sb.Append(",SaleOrderDetailDTO.id detailID,SaleOrder.id voucherID");
            }
            // The warehouse join is appended to sqlResult.JoinSql itself, not only to sb. The
            // Contains test keeps the alias Warehouse from being joined a second time when the
            // generated joins already use AA_Warehouse.
            if (!sqlResult.JoinSql.Contains("AA_Warehouse"))
            {
                sqlResult.JoinSql += " left join AA_Warehouse  as Warehouse on  SaleOrderDetailDTO.idwarehouse=Warehouse.id ";
            }
            sb.Append(sqlResult.JoinSql);
            // The header table is joined here only when no join text mentions the SaleOrder alias,
            // because the where clause, the options and the final replacements all refer to
            // SaleOrder columns.
            if (!sqlResult.JoinSql.Contains("SaleOrder."))
            {
                sb.Append(" left join SA_SaleOrder as SaleOrder on SaleOrderDetailDTO.idSaleOrderDTO=SaleOrder.id ");
            }
            // SetJoin returns a builder that replaces sb, so everything after this line is
            // appended to the returned instance.
            sb = SASqlHelper.SetJoin(sqlResult, sb, "SaleOrderDetailDTO");

            StringBuilder sbWhereSql = new StringBuilder();
            // In associated and multi-level associated searches, the search-plan where clause is
            // ignored. Rows are limited to the ids returned by the association service for the
            // source report.
            if (sqlContext.ReportSearchType == ReportSearchType.NewBq || sqlContext.ReportSearchType==ReportSearchType.Bq)//关联查询、多重关联
            {
                IReportAssociate service = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;
                // The source report name from the query string is written into queryContext before
                // ExecuteAssociate is called, because that shared context is what the service
                // receives.
                this.queryContext.ReportName = this.sqlContext.QueryString["SourceReportName"];

                // When the source is the quotation summary, the returned ids are matched against
                // SourceVoucherDetailid instead of the detail id. The Replace rewrites the
                // alias-qualified IdMarketingOrgan column in the returned subquery to the
                // SA_SaleQuotation table name.
                if (this.queryContext.ReportName.CompareTo("SA_SaleQuotationSumRPT") == 0)
                {
                    sbWhereSql.Append(" where SaleOrderDetailDTO.SourceVoucherDetailid in ");
                    sbWhereSql.Append("(" + service.ExecuteAssociate(queryContext).DetailIDSql.Replace("SaleQuotation.IdMarketingOrgan", "SA_SaleQuotation.IdMarketingOrgan") + ")");
                }
                else
                {
                    sbWhereSql.Append(" where SaleOrderDetailDTO.id in ");
                    sbWhereSql.Append("(" + service.ExecuteAssociate(queryContext).DetailIDSql + ")");
                }
            }
            else
            {
                // The marketing organization condition is rewritten by the helper before the where
                // text is copied into sbWhereSql.
                sqlResult.WhereSql = SASqlHelper.GetChildMarketingOrganSql("SaleOrder.IdMarketingOrgan", sqlResult.WhereSql, this.sqlContext.SearchPlanInfo);
                sbWhereSql.Append(sqlResult.WhereSql);

                // isLaborCost "02" keeps rows whose Inventory.isLaborCost is 0, and "03" keeps
                // rows where it is 1. "01", any other value, or a missing item adds no condition.
                // These conditions depend on the Inventory alias being present in the joins.
                if (this.sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"] != null)
                {
                    string dict = this.sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"].BeginValue;
                    if (dict == "01")
                    {
                    }
                    else if (dict == "02")
                    {
                        sbWhereSql.Append(" and Inventory.isLaborCost=0 ");
                    }
                    else if (dict == "03")
                    {
                        sbWhereSql.Append(" and Inventory.isLaborCost=1 ");
                    } 
                }


                // Unless ContainRetailCustomer is "1", a NOT EXISTS condition drops orders whose
                // customer is a partner with SellCustomer=1. When the item is absent, no such
                // filter is added.
                if (this.sqlContext.SearchPlanItems["ContainRetailCustomer"] != null)
                {
                    string strContainRetailCustomer = this.sqlContext.SearchPlanItems["ContainRetailCustomer"].BeginValue;
                    string whereRShotCustomer = string.Empty;
                    if (!"1".Equals(strContainRetailCustomer))//不包含所有商城散客
                    {
                        whereRShotCustomer = " AND ( not exists  (select id from aa_partner where SellCustomer=1 and SaleOrder.idcustomer = aa_partner.id) )";
                        sbWhereSql.Append(whereRShotCustomer);
                    }

                   
                }
                // The value SetWhere returns is not kept here, so only changes made to sbWhereSql
                // itself reach the query.
                SASqlHelper.SetWhere(sqlContext, sbWhereSql);
            }

            // Options that are not table columns are collected into optDict for every search type,
            // associated searches included.
            SearchPlanItemCollection qccs = this.sqlContext.SearchPlanInfo.SearchPlanItems;

            Dictionary<string, string> optDict = new Dictionary<string, string>();

            if (qccs["HasMRP"] != null)
            {
                optDict["HasMRP"] = qccs["HasMRP"].BeginValue;
            }
            if (qccs["HasPRA"] != null)
            {
                optDict["HasPRA"] = qccs["HasPRA"].BeginValue;
            }
            if (qccs["isLaborCost"] != null)
            {
                optDict["isLaborCost"] = qccs["isLaborCost"].BeginValue;
            }
            // The voucher state is passed as its display text (BeginText), not its value, and only
            // for detail and detail-top searches.
            if (this.sqlContext.ReportSearchType == ReportSearchType.DetailTop  ||
                this.sqlContext.ReportSearchType == ReportSearchType.Detail )
            {
                if (qccs["SaleOrder_VoucherState.id"] != null)
                {
                    optDict["SaleOrder_VoucherState.id"] = qccs["SaleOrder_VoucherState.id"].BeginText;
                }
            }
            
            string optSql = GetOptionSql(optDict);
            // The option SQL is appended with a leading " and ", so it relies on sbWhereSql
            // already holding a where clause.
            if (!string.IsNullOrEmpty(optSql))
            {
                sbWhereSql.Append(" and "+optSql);
            }

            sb.Append(sbWhereSql);
            sb.Append(sqlResult.DataAuthSql);
            
            sb.Append(sqlResult.OrderBySql);
            // When the report is not opened from another report, references to the partner sales
            // department and salesman aliases are renamed to the customer aliases that
            // GetLeftJoinDictionary defines.
            if(this.sqlContext.QueryString["SourceReportName"]==null)
            {
                sb.Replace("SaleOrder_Partner_SaleDepartment.", "SaleOrder_Customer_SaleDepartment.").Replace("SaleOrder_Partner_SaleMan.", "SaleOrder_Customer_SaleMan.");
            }

            // CollaborateInfo is not a column; its two literal conditions are rewritten as text.
            // '00' becomes an empty collaborate voucher code with a null state. '01' becomes a
            // non-empty code or a non-null state.
            sb.Replace("SaleOrder.CollaborateInfo='00'", "(isnull(SaleOrder.collaboratevouchercode, '') = '' and  SaleOrder.CollaborateState is null)")
                            .Replace("SaleOrder.CollaborateInfo='01'", "(isnull(SaleOrder.collaboratevouchercode, '') <> '' or SaleOrder.CollaborateState is not null)");
            
            
            return sb.ToString();
        }
        /// <summary>
        /// The base call fills this.sqlContext before it is cast and changed. The returned object
        /// is that same context, carrying the hidden fields, the special field and the permission
        /// mapping added here.
        /// </summary>
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            base.InitReportSqlContext(c);
            ReportSqlContext rc = this.sqlContext as ReportSqlContext;
            rc.NoShowFields.Add("salemanCode");
            rc.NoShowFields.Add("saleDepartmentCode");
            // A missing state item yields an empty string, which skips the special field.
            var orderState = rc.SearchPlanInfo.SearchPlanItems["SaleOrder_VoucherState.id"] == null ? string.Empty
                : rc.SearchPlanInfo.SearchPlanItems["SaleOrder_VoucherState.id"].BeginText;
            if (orderState != string.Empty)
            {
                 // The state text becomes a quoted SQL literal with its single quotes doubled. For
                 // example, O'K becomes 'O''K'.
                 rc.SpecialFields.Add("SaleOrderState", "'" + (orderState ?? string.Empty).Replace("'", "''") + "'");
            }

            rc.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return this.sqlContext;
        }
        /// <summary>
        /// Each entry maps an alias to a table name, join keyword, parent alias and join condition.
        /// Only the detail table carries "True" and the " from" keyword. Aliases chain back to it,
        /// for example SaleOrder_Customer_SaleMan to SaleOrder_Customer to SaleOrder to
        /// SaleOrderDetailDTO.
        /// </summary>
        protected override Dictionary<string, Dictionary<string, string>> GetLeftJoinDictionary()
        {
            Dictionary<string, Dictionary<string, string>> leftJoinDict = new Dictionary<string, Dictionary<string, string>>();

            leftJoinDict["SaleOrderDetailDTO"] = ReportSqlBuilder.GetLeftTableMapping(
                "SA_SaleOrder_b", " from", "", "", "True");

            leftJoinDict["SaleOrder"] = ReportSqlBuilder.GetLeftTableMapping(
                "SA_SaleOrder ", "Inner join", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idSaleOrderDTO=SaleOrder.id", "False");

            leftJoinDict["SaleOrder_ReciveType"] = ReportSqlBuilder.GetLeftTableMapping(
                "EAP_EnumItem ", "left join", "SaleOrder", "SaleOrder.reciveType=SaleOrder_reciveType.id", "False");

            leftJoinDict["SaleOrder_DeliveryMode"] = ReportSqlBuilder.GetLeftTableMapping(
                "eap_EnumItem ", "left join", "SaleOrder", "SaleOrder.deliveryMode=SaleOrder_DeliveryMode.id", "False");

            leftJoinDict["SaleOrder_VoucherState"] = ReportSqlBuilder.GetLeftTableMapping(
                "eap_EnumItem ", "left join", "SaleOrder", "SaleOrder.voucherState=SaleOrder_VoucherState.id", "False");

            leftJoinDict["SaleOrder_Customer"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Partner ", "Inner join", "SaleOrder", "SaleOrder.idcustomer=SaleOrder_Customer.id", "False");

            leftJoinDict["SaleOrder_Customer_SaleMan"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Person ", "left join", "SaleOrder_Customer", "SaleOrder_Customer.idSaleMan=SaleOrder_Customer_SaleMan.id", "False");

            leftJoinDict["SaleOrder_Customer_SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Department ", "left join", "SaleOrder_Customer", "SaleOrder_Customer.idSaleDepartment=SaleOrder_Customer_SaleDepartment.id", "False");

            leftJoinDict["SaleOrder_Customer_PartnerClass"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_PartnerClass ", "left join", "SaleOrder_Customer", "SaleOrder_Customer.idpartnerclass=SaleOrder_Customer_PartnerClass.id", "False");

            leftJoinDict["SaleOrder_Customer_District"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_District ", "left join", "SaleOrder_Customer", "SaleOrder_Customer.iddistrict=SaleOrder_Customer_District.id", "False");

            leftJoinDict["SaleOrder_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_MarketingOrgan ", " Inner join ", "SaleOrder", "SaleOrder.IdmarketingOrgan=SaleOrder_MarketingOrgan.id", "false");

            leftJoinDict["SaleOrder_Department"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Department ", "left join", "SaleOrder", "SaleOrder.iddepartment=SaleOrder_Department.id", "False");

            leftJoinDict["SaleOrder_Clerk"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Person ", "left join", "SaleOrder", "SaleOrder.idclerk=SaleOrder_Clerk.id", "False");

            leftJoinDict["SaleOrder_Currency"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Currency ", "left join", "SaleOrder", "SaleOrder.idcurrency=SaleOrder_Currency.id", "False");

            leftJoinDict["Inventory"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Inventory ", "Inner join", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idInventory=Inventory.id", "False");

            leftJoinDict["Inventory_InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_InventoryClass ", "left join", "Inventory", "Inventory.idinventoryclass=Inventory_InventoryClass.id", "False");

            leftJoinDict["Unit"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Unit ", "Inner join", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idunit=Unit.id", "False");

            leftJoinDict["Unit2"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Unit ", "left join", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idunit2=Unit2.id", "False");

            leftJoinDict["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping(
                "SM_VoucherType ", "left join", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idSourceVoucherType=SourceVoucherType.id", "false");

            leftJoinDict["SettleCustomer"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Partner ", "left join", "SaleOrder", "SaleOrder.idsettleCustomer=SettleCustomer.id", "False");

            leftJoinDict["SettleCustomerClass"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_PartnerClass ", "left join", "SettleCustomer", "SettleCustomer.idpartnerclass=SettleCustomerClass.id", "False");

            leftJoinDict["SettleSaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Department ", " left join ", "SettleCustomer", "SettleCustomer.idsaledepartment=SettleSaleDepartment.id", "false");

            leftJoinDict["SettleSaleMan"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Person ", " left join ", "SettleCustomer", "SettleCustomer.idsaleman=SettleSaleMan.id", "false");

            leftJoinDict["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_ProjectClass ", " left join ", "Project", "Project.idClass=Project_ProjectClass.id", "false");

            leftJoinDict["Project"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Project ", " left join ", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idproject=Project.id", "false");

            // Brand uses a derived table of enum items filtered by a fixed enum id, joined through
            // Inventory.productInfo.
            leftJoinDict["Brand"] = ReportSqlBuilder.GetLeftTableMapping(
                "(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");

            leftJoinDict["BOM"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_BOM ", " left join ", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idBOM=BOM.id", "false");

            leftJoinDict["CustomerType"] = ReportSqlBuilder.GetLeftTableMapping(
                 "eap_EnumItem ", " left join ", "SaleOrder_Customer", "SaleOrder_Customer.CustomerType=CustomerType.id", "false");

           
            return leftJoinDict;
        }




        /// <summary>
        ///  排除数据权限。销售订单中数据权限只针对主表字段，所以需排除掉子表字段。
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Keys name permission DTO types and values name the columns checked for them.
            // PartnerDTO lists two comma-separated columns, so both the customer and the
            // settlement customer are covered. Inventory, project and warehouse point at
            // detail-line columns, the rest at header columns.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["DepartmentDTO"] = "SaleOrder.iddepartment";
            dict["InventoryDTO"] = "SaleOrderDetailDTO.idinventory";
            dict["PersonDTO"] = "SaleOrder.idclerk";
            dict["PartnerDTO"] = "SaleOrder.idcustomer,SaleOrder.idsettleCustomer";
            dict["UserDTO"] = "SaleOrder.makerId";
            dict["ProjectDTO"] = "SaleOrderDetailDTO.idproject";
            dict["WarehouseDTO"] = "SaleOrderDetailDTO.idWarehouse";
            return dict;
        }

        /// <summary>
        /// 将报表查询方案非表字段的过滤条件转换成SQL
        /// </summary>
        /// <param name="dict"></param>
        /// <returns></returns>
        private string GetOptionSql(Dictionary<string, string> dict)
        {
            // Conditions are built in the order HasMRP, HasPRA, voucher state, each joined by "
            // and ". The result is empty when nothing applies. For example, HasMRP "HaveNotCalc"
            // with HasPRA "0" gives "SaleOrderDetailDTO.HasMRP=0  and SaleOrderDetailDTO.HasPRA=1
            // ".
            string result = string.Empty;
            if (dict.ContainsKey("HasMRP"))
            {
                // "HaveNotCalc" maps to HasMRP=0, any other non-empty value maps to 1, and an
                // empty value adds nothing.
                string value = dict["HasMRP"];

                if (string.IsNullOrEmpty(value))
                {
                    result = "";
                }
                else if (value == "HaveNotCalc")
                {
                    result = "SaleOrderDetailDTO.HasMRP=0 ";
                }
                else
                {
                    result = "SaleOrderDetailDTO.HasMRP=1 ";
                }
            }

            if (dict.ContainsKey("HasPRA"))
            {
                // The mapping here is inverted: "0" maps to HasPRA=1, any other non-empty value
                // maps to HasPRA=0, and an empty value adds nothing.
                string value = dict["HasPRA"];

                // The connector is added only when a HasMRP condition exists and the HasPRA value
                // is not empty.
                if (result.Length > 0 && !string.IsNullOrEmpty(value))
                {
                    result += " and ";
                }

                if (string.IsNullOrEmpty(value))
                {
                    result = result ?? "";
                }
                else if (value == "0")
                {
                    result += "SaleOrderDetailDTO.HasPRA=1 ";
                }
                else
                {
                    result += "SaleOrderDetailDTO.HasPRA=0 ";
                }
            }
            if (dict.ContainsKey("SaleOrder_VoucherState.id")) // 销售订单执行情况 
            {
                string value = dict["SaleOrder_VoucherState.id"];
                if (value != string.Empty)
                {
                    if (result.Length > 0)
                    {
                        result += " and ";
                    }

                    // 在订单明细中执行情况包含了执行中，执行完和 生效未执行 
                    if (value == "生效未执行" || value == "执行中" || value == "执行完")
                    {
                        DBSession Session = DBSessionFactory.getUserCtrlTranSession();
                        Session.execute("exec Pro_SA_SaleOrderUpdateVoucherState");
                        result = result + " SaleOrderDetailDTO.detailVoucherState='" + value + "'";
                    }
                    else
                    {
                        // Any other state text is matched on the header voucherState by looking up
                        // the enum item with that name under a fixed enum id, with single quotes
                        // doubled.
                        result = result + "  SaleOrder.voucherState=(select ID from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' and Name='" + (value ?? string.Empty).Replace("'", "''") + "')";
                    }
                }
            }

           
            return result;
        }
        /// <summary>
        /// Only the receivable detail report name yields a subquery, selecting ARAP_ReceivePayment
        /// ids by the SaleOrderId query-string value with quotes doubled. For any other report
        /// name, DetailIDSql keeps the default of a new ReportAssociateResult.
        /// </summary>
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            ReportSqlContext rc = new ReportSqlContextBuilder<ReportSqlContext>(c).GenerateReportSqlContext();
            ReportAssociateResult result = new ReportAssociateResult();
            string reportName = rc.QueryString["ReportName"];
            if (reportName == "ARAP_ReceiveVoucherDetailRpt")//应收明细表
            {
                result.DetailIDSql = "select ID from ARAP_ReceivePayment where SaleOrderID='" + (rc.QueryString["SaleOrderId"] ?? string.Empty).Replace("'", "''") + "'";
            }
            return result;
        }
    }
    #endregion

}
