/*
 * Builds SQL text for drilling down from a sales summary report into detail rows: sales order
 * lines, sales delivery lines, or stock out-record lines. Each static Get method takes the where
 * clause that ReportSqlBuilder derives from the report's search plan and stores it in the
 * thread-static whereSql. Where the target table differs, it renames sales order table and column
 * references in that clause. The delivery method also narrows it by the report cell named in the
 * request URL. The clause is then appended either to a fixed select of detail ids or, for
 * CustomerCentre requests, to main SQL cached in the user session, and each method ends with
 * returnInventoryFilter's labor-cost condition. The instance members build per-voucher
 * alias-to-join maps, and intType chooses which one is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.Base.Data;
using Ufida.T.EAP.AopBase.Aspect.Bean;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.EAP.Report.Service;
using Ufida.T.EAP.Query.Auth;
using Ufida.T.EAP.Query.Base;
using Ufida.T.EAP.Report.Model;
using Ufida.T.CodingRuleObject;
using Ufida.T.EAP.QueryExt.DTO.Limit;
using Ufida.T.EAP.Report;
using Ufida.T.EAP.QueryExt.DTO;
using System.Data.SqlClient;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.Util.Helper;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// The static Get methods share only the thread-static whereSql; the instance mapping methods
    /// depend on intType alone.
    /// </summary>
    public class SaleSumAnalysisLink
    {
        /// <summary>
        /// Both template names hold the same key, so the report and its filter-plan template
        /// resolve to one name.
        /// </summary>
        public string currentReportName = "SA_SaleSumAnalysisRpt";//对应报表模板
        public string currentSearchName = "SA_SaleSumAnalysisRpt";//对应报表筛选方案模板
        /// <summary>
        /// This is static per thread and is reassigned on every call, so concurrent requests on
        /// different threads each keep their own value. Each Get method rebuilds it from the sqlContext before it is read.
        /// </summary>
        [ThreadStatic]
        public static string whereSql = string.Empty;
        /// <summary>
        /// GetFieldsAndLeftTablesMapping reads this: 1 picks the sales order map, 2 the delivery
        /// map, and any other value falls through to the stock record map.
        /// </summary>
        private int intType = 1;//1为销售订单报表，2为销售发货单报表，3为即时出库单
        

        /// <summary>
        /// Returns SQL selecting sales order detail rows. The search-plan where clause is used
        /// unchanged, because it already names the sa_saleorder tables; the labor-cost filter is
        /// appended last.
        /// </summary>
        public static string GetAssociateSaleOrderDetailIds(ReportQueryContext c, ReportSqlContext sqlContext)
        {
            StringBuilder sbSql = new StringBuilder();
            StringBuilder sbTable = new StringBuilder();
            // A search plan without an IsLaborCost item defaults to "01", which
            // returnInventoryFilter turns into no extra condition.
            string IsLaborCost = sqlContext.SearchPlanInfo.SearchPlanItems["IsLaborCost"] == null ? "01" : sqlContext.SearchPlanInfo.SearchPlanItems["IsLaborCost"].BeginValue;
            // Assigned before both branches read it; the CustomerCentre branch strips its leading
            // "where 1=1" and the default branch appends it whole.
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);

            UserSession userSession = SessionManager.getSession();
            // Takes the cached path only when the request says it came from CustomerCentre and the
            // session holds an entry under the SourceReportName value; otherwise it builds SQL
            // from the fixed select.
            if (sqlContext.QueryString["FromSourceName"] == "CustomerCentre" && userSession[sqlContext.QueryString["SourceReportName"]] != null)
            {
                // The session entry is expected to be a dictionary of SQL strings keyed by report
                // name; this method reads the "SA_SaleOrderDetailRpt" entry.
                Dictionary<string, Object> dictSql = userSession[sqlContext.QueryString["SourceReportName"]] as Dictionary<string, Object>;
                string strMainSql = dictSql["SA_SaleOrderDetailRpt"].ToString();
                // Rewrites the cached SQL so that its reference to the order's settlement customer
                // column reads sa_saleorder.idcustomer instead.
                strMainSql = strMainSql.Replace("sa_saleorder.idsettlecustomer", "sa_saleorder.idcustomer");
                // Removing "where 1=1" lets the remaining " and ..." conditions continue the
                // cached SQL's own where clause. For example, "where 1=1 and
                // sa_saleorder.idcustomer='x'" becomes " and sa_saleorder.idcustomer='x'". The
                // Replace is case-sensitive, and here the clause has not been lowercased.
                sbSql.Append(strMainSql + whereSql.Replace("where 1=1", ""));
            }
            else
            {
                // Joins each order line to its header, so header-column conditions in whereSql can
                // resolve against sa_saleorder.
                sbTable.Append(@"
                    select 
                    sa_saleorder_b.id
                    from sa_saleorder_b
                    left join sa_saleorder  on sa_saleorder_b.idSaleorderDTO=sa_saleorder.id 
                    ");
                sbSql.Append(sbTable.ToString() + whereSql.ToString());
            }

            // The filter text starts with " and", so it only works when the SQL before it ends
            // inside a where clause.
            sbSql.Append(returnInventoryFilter(IsLaborCost, "sa_saleorder_b"));
            return sbSql.ToString();

        }

        /// <summary>
        /// Returns SQL selecting sales delivery detail rows for one clicked report measure. The
        /// lowercased URL picks a gift, reverse-delivery, return or normal case and a
        /// measure-specific condition. The sales-order where clause is remapped onto delivery
        /// tables first.
        /// </summary>
        public static string GetAssociateSaleDeliveryDetailIds(ReportQueryContext c, ReportSqlContext sqlContext)
        {
            StringBuilder sbSql = new StringBuilder();
            // Lowercasing once makes every later Contains check case-insensitive against the
            // lowercase literals.
            string url = c.UrlString.ToLower();
            bool isCounteractDelivery = false;//是否含有逆向发货标记，单据模板为：销售退货单（采用的表是退货单）
            string IsLaborCost = sqlContext.SearchPlanInfo.SearchPlanItems["IsLaborCost"] == null ? "01" : sqlContext.SearchPlanInfo.SearchPlanItems["IsLaborCost"].BeginValue;
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            // Of the three flags, isF1F2 is tested first and isPresent second, so a URL containing
            // "sa_present_" wins over both delivery3 and delivery2 markers.
            string isPresent = "0";
            string isF1F2 = "0";
            if (url.Contains("sa_present_"))//特殊处理赠品
            {                
                isF1F2 = "1";
            }
            if (url.Contains("sa_delivery2_b_") || url.Contains("sa_saledelivery2_"))
            {
                isCounteractDelivery = true;//模板为：销售退货统计表
            }
            if (url.Contains("sa_delivery3_b_") || url.Contains("sa_saledelivery3_")) //特殊处理逆向发货(退货)数据
            {
                isPresent = "1";
            }

            StringBuilder sbTable = new StringBuilder();//List<sdsDelivery>实际出库
            sbTable.Append(@"
                select 
                sa_saledelivery_b.id
                from sa_saledelivery_b
                left join sa_saledelivery  on sa_saledelivery_b.idsaledeliveryDTO=sa_saledelivery.id 
                ");

            // The whole clause is lowercased, quoted filter values included, before tables are
            // renamed. In the chain "sa_saleorder_b.idsaleorderdto" becomes
            // "sa_saledelivery_b.idsaleorderdto" and then "sa_saledelivery_b.idsaledeliverydto".
            // The last Replace only matches after the header rename, turning "sa_saleorder.code"
            // into "sa_saledelivery_b.SaleOrderCode", so a code filter hits the delivery line's
            // order code.
            whereSql = whereSql.ToLower().Replace("sa_saleorder_b", "sa_saledelivery_b").Replace("sa_saleorder", "sa_saledelivery").Replace
                ("idsaleorderdto", "idsaledeliverydto").Replace("sa_saledelivery.code", "sa_saledelivery_b.SaleOrderCode");
            if (isF1F2 != "1")//常规
            {
                if (isPresent == "0")
                {
                    if (!isCounteractDelivery)
                    {
                        //总发货数量
                        if (url.Contains("sa_delivery1_b_basequantity"))
                        {
                            // Total delivered base quantity counts only lines of this business
                            // type id with a strictly positive base quantity.
                            whereSql += " and idbusinesstype='DB58A9E1-D6AD-4C7A-8D07-23FDDDC51D98' and sa_saledelivery_b.basequantity>0 ";
                        }
                        //总发货辅助单位数量
                        else if (url.ToLower().Contains("sa_delivery1_b_subquantity"))
                        {
                            // isnull maps a null sub quantity to 0, so lines without a sub
                            // quantity still pass the >=0 test.
                            whereSql += " and idbusinesstype='DB58A9E1-D6AD-4C7A-8D07-23FDDDC51D98' and isnull(sa_saledelivery_b.subquantity,0)>=0 ";
                        }
                        //总折扣金额
                        else if (url.Contains("sa_saledelivery1_discountamount"))
                        {
                            // Amount measures accept zero amounts but still require a positive
                            // base quantity; the same pattern repeats for the original-currency
                            // discount, tax and original-currency tax below.
                            whereSql += " and idbusinesstype='DB58A9E1-D6AD-4C7A-8D07-23FDDDC51D98' and sa_saledelivery_b.DiscountAmount>=0  and  sa_saledelivery_b.basequantity>0 ";
                        }
                        //总本位币折扣额
                        else if (url.Contains("sa_saledelivery1_origdiscountamount"))
                        {
                            whereSql += " and idbusinesstype='DB58A9E1-D6AD-4C7A-8D07-23FDDDC51D98' and sa_saledelivery_b.OrigDiscountAmount>=0  and  sa_saledelivery_b.basequantity>0 ";
                        }
                        //总税额
                        else if (url.Contains("sa_saledelivery1_taxamount"))
                        {
                            whereSql += " and idbusinesstype='DB58A9E1-D6AD-4C7A-8D07-23FDDDC51D98' and sa_saledelivery_b.TaxAmount>=0  and  sa_saledelivery_b.basequantity>0 ";
                        }
                        //总本位币税额
                        else if (url.Contains("sa_saledelivery1_origtaxamount"))
                        {
                            whereSql += " and idbusinesstype='DB58A9E1-D6AD-4C7A-8D07-23FDDDC51D98' and sa_saledelivery_b.OrigTaxAmount>=0  and  sa_saledelivery_b.basequantity>0 ";
                        }

                    }
                    else //退货
                    {
                        //总退货数量
                        if (url.Contains("sa_delivery2_b_basequantity"))
                        {
                            // Return measures use ordinary deliveries (isCounteractDelivery=0)
                            // whose base quantity is negative, which mirrors the positive-quantity
                            // rule of the delivery branch.
                            whereSql += " and isCounteractDelivery=0  and  sa_saledelivery_b.basequantity<0 ";
                        }
                        //总退货辅助单位数量
                        else if (url.Contains("sa_delivery2_b_subquantity"))
                        {
                            // As above, a null sub quantity counts as 0 and is therefore excluded
                            // by the <0 test.
                            whereSql += " and isCounteractDelivery=0 and isnull(sa_saledelivery_b.subquantity,0)<0 ";
                        }
                        //总退货折扣额
                        else if (url.Contains("sa_saledelivery2_discountamount"))
                        {
                            // Return amounts must be zero or negative and the line's base quantity
                            // negative; the following three branches apply the same rule to the
                            // other amount columns.
                            whereSql += " and isCounteractDelivery=0  and sa_saledelivery_b.DiscountAmount<=0  and  sa_saledelivery_b.basequantity<0 ";
                        }
                        //总退货本位币折扣额
                        else if (url.Contains("sa_saledelivery2_origdiscountamount"))
                        {
                            whereSql += " and isCounteractDelivery=0  and sa_saledelivery_b.OrigDiscountAmount<=0  and  sa_saledelivery_b.basequantity<0 ";
                        }
                        //总退货税额
                        else if (url.Contains("sa_saledelivery2_taxamount"))
                        {
                            whereSql += " and isCounteractDelivery=0  and sa_saledelivery_b.TaxAmount<=0  and  sa_saledelivery_b.basequantity<0 ";
                        }
                        //总退货本位币税额
                        else if (url.Contains("sa_saledelivery2_origtaxamount"))
                        {
                            whereSql += " and isCounteractDelivery=0 and sa_saledelivery_b.OrigTaxAmount<=0  and  sa_saledelivery_b.basequantity<0 ";
                        }


                    }
                }
                else//逆向发货(真正退货)
                {
                    // Delivery3 URLs add only the counteract flag and no measure-specific
                    // condition.
                    whereSql += " and isCounteractDelivery=1 ";
                }

            }
            else  //赠品
            {
                // Gift URLs are filtered solely by isPresent=1, with none of the business-type or
                // sign conditions above.
                whereSql += " and  isPresent=1 ";
            }


            UserSession userSession = SessionManager.getSession();

            // Same CustomerCentre test as the order method, but the cached SQL is read from the
            // "SA_SaleDeliveryDetailRpt" entry.
            if (sqlContext.QueryString["FromSourceName"] == "CustomerCentre" && userSession[sqlContext.QueryString["SourceReportName"]] != null)
            {
                Dictionary<string, Object> dictSql = userSession[sqlContext.QueryString["SourceReportName"]] as Dictionary<string, Object>;
                string strMainSql = dictSql["SA_SaleDeliveryDetailRpt"].ToString();
                strMainSql = strMainSql.Replace("sa_saleorder.idsettlecustomer", "sa_saleorder.idcustomer");
                // Because whereSql was lowercased, "where 1=1" matches whatever case the builder
                // produced; the conditions appended above were added after lowercasing and keep
                // their mixed case.
                sbSql.Append(strMainSql + whereSql.Replace("where 1=1", ""));
            }
            else
            {
                sbSql.Append(sbTable.ToString() + whereSql.ToString());
            }


            // The labor-cost condition is applied to the delivery line's inventory id.
            sbSql.Append(returnInventoryFilter(IsLaborCost, "sa_saledelivery_b"));
            return sbSql.ToString();
        }

        /// <summary>
        /// Returns SQL selecting stock out-record detail rows for the sales dispatch drill-down.
        /// The order clause is remapped onto st_rdrecord tables, and partner replaces customer.
        /// </summary>
        public static string GetAssociateSaleDispatchDetailIds(ReportQueryContext c, ReportSqlContext sqlContext)
        {
            StringBuilder sbSql = new StringBuilder();
            StringBuilder sbTable = new StringBuilder();
            string IsLaborCost = sqlContext.SearchPlanInfo.SearchPlanItems["IsLaborCost"] == null ? "01" : sqlContext.SearchPlanInfo.SearchPlanItems["IsLaborCost"].BeginValue;
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            // The inner join keeps only detail rows whose header has rddirectionflag=0 and one of
            // the two listed voucher type ids; getstRecord uses the same header condition.
            sbTable.Append(@"
                select st_rdrecord_b.id from st_rdrecord_b
                inner join st_rdrecord on (st_rdrecord_b.idrdrecordDTO=st_rdrecord.id and rddirectionflag=0 and (IDVoucherType='BB007F33-C0F0-4A19-8588-1E0E314D1F56' or IDVoucherType='EB475F0D-3379-4568-BB37-77877E830594'))
                ");
            // After the table renames, "sa_saleorder.idcustomer" becomes "st_rdrecord.idcustomer"
            // and then "st_rdrecord.idpartner". Likewise "sa_saleorder.code" ends as
            // "st_rdrecord_b.SaleOrderCode", and the detail barcode column is renamed to
            // InvBarCode. Each of these Replaces depends on the table renames running first.
            whereSql = whereSql.ToLower().Replace("sa_saleorder_b", "st_rdrecord_b").Replace("sa_saleorder", "st_rdrecord").Replace
                ("idsaleorderdto", "idrdrecorddto").Replace("idcustomer", "idpartner").Replace("st_rdrecord.code", "st_rdrecord_b.SaleOrderCode").Replace("st_rdrecord_b.inventorybarcode", "st_rdrecord_b.InvBarCode");
            UserSession userSession = SessionManager.getSession();
            if (sqlContext.QueryString["FromSourceName"] == "CustomerCentre" && userSession[sqlContext.QueryString["SourceReportName"]] != null)
            {
                Dictionary<string, Object> dictSql = userSession[sqlContext.QueryString["SourceReportName"]] as Dictionary<string, Object>;
                // Cached main SQL for this drill-down is read from the "ST_SaleDispatchDetailRpt"
                // entry.
                string strMainSql = dictSql["ST_SaleDispatchDetailRpt"].ToString();
                strMainSql = strMainSql.Replace("sa_saleorder.idsettlecustomer", "sa_saleorder.idcustomer");
                sbSql.Append(strMainSql + whereSql.Replace("where 1=1", ""));
            }
            else
            {
                sbSql.Append(sbTable.ToString() + whereSql.ToString());
            }

            // The labor-cost condition is applied to the stock record line's inventory id.
            sbSql.Append(returnInventoryFilter(IsLaborCost, "st_rdrecord_b"));
            return sbSql.ToString();
        }

        /// <summary>
        /// Picks the alias-to-join map for the voucher type in intType.
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> GetFieldsAndLeftTablesMapping()
        {
            if (intType == 1)
                return getSaleOrder();
            else if (intType == 2)
                return getSaleDelivery();
            else 
                return getstRecord();
        }
        /// <summary>
        /// Each entry maps an alias to ReportSqlBuilder.GetLeftTableMapping(table, join keyword,
        /// parent alias, join condition, flag). Only the root detail table passes " from " with an
        /// empty parent and condition and "true". The join condition refers to the new table by its
        /// dictionary key, so the key doubles as the SQL alias. Dictionary.Add throws on a repeated
        /// key, so every alias must be unique.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> getSaleOrder()
        {
            //生成模板下关键子表、关键实体字段和左连接表之间的映射关系
            Dictionary<string, Dictionary<string, string>> mapping1 = new Dictionary<string, Dictionary<string, string>>();
            

            // The order detail table is the root that every other alias hangs off, directly or
            // through a parent.
            mapping1.Add("sa_saleorder_b", ReportSqlBuilder.GetLeftTableMapping("sa_saleorder_b", " from ", "", "", "true"));

            mapping1.Add("sa_saleorder", ReportSqlBuilder.GetLeftTableMapping("sa_saleorder", " left join  ", "sa_saleorder_b", "sa_saleorder_b.idsaleorderdto=sa_saleorder.id", "false"));
            // The enum-item table is aliased sa_voucherState and joined on the header's
            // voucherState.
            mapping1.Add("sa_voucherState", ReportSqlBuilder.GetLeftTableMapping("eap_enumitem ", " left join  ", "sa_saleorder", "sa_voucherState.id=sa_saleorder.voucherState", "false"));
            mapping1.Add("sa_partner", ReportSqlBuilder.GetLeftTableMapping("aa_partner ", " left join  ", "sa_saleorder", "sa_saleorder.idcustomer=sa_partner.id", "false"));
            // Chained through sa_partner, so it depends on that alias being in the map.
            mapping1.Add("sa_partner_district", ReportSqlBuilder.GetLeftTableMapping("aa_district ", " left join  ", "sa_partner", "sa_partner.iddistrict=sa_partner_district.id", "false"));
            mapping1.Add("sa_partnerclass", ReportSqlBuilder.GetLeftTableMapping("aa_partnerclass ", " left join  ", "sa_partner", "sa_partner.idpartnerclass=sa_partnerclass.id", "false"));
            mapping1.Add("sa_department", ReportSqlBuilder.GetLeftTableMapping("aa_department ", " left join  ", "sa_saleorder", "sa_saleorder.iddepartment=sa_department.id", "false"));
            mapping1.Add("sa_person", ReportSqlBuilder.GetLeftTableMapping("aa_person  ", " left join  ", "sa_saleorder", "sa_saleorder.idclerk=sa_person.id", "false"));
            // sa_partner_person and saleMan below both join aa_person on sa_partner.idsaleman, so
            // one person row is reachable under either alias.
            mapping1.Add("sa_partner_person", ReportSqlBuilder.GetLeftTableMapping("aa_person  ", " left join  ", "sa_partner", "sa_partner.idsaleman=sa_partner_person.id", "false"));
            mapping1.Add("sa_partner_department", ReportSqlBuilder.GetLeftTableMapping("aa_department  ", " left join  ", "sa_partner", "sa_partner.idsaledepartment=sa_partner_department.id", "false"));
            mapping1.Add("sa_salecurrency", ReportSqlBuilder.GetLeftTableMapping("aa_currency ", " left join  ", "sa_saleorder", "sa_saleorder.idcurrency=sa_salecurrency.id", "false"));

            //子表打头
            mapping1.Add("aa_inventory", ReportSqlBuilder.GetLeftTableMapping("aa_inventory", " left join  ", "sa_saleorder_b", "sa_saleorder_b.idinventory=aa_inventory.id", "false"));

            mapping1.Add("aa_inventoryclass", ReportSqlBuilder.GetLeftTableMapping("aa_inventoryclass", " left join  ", "aa_inventory", "aa_inventory.idinventoryclass=aa_inventoryclass.id", "false"));
            // The unit table appears twice, as sub unit and base unit, told apart only by alias.
            mapping1.Add("sa_b_subunit", ReportSqlBuilder.GetLeftTableMapping("aa_unit ", " left join  ", "sa_saleorder_b", "sa_saleorder_b.idsubunit=sa_b_subunit.id", "false"));
            mapping1.Add("sa_b_baseunit", ReportSqlBuilder.GetLeftTableMapping("aa_unit ", " left join  ", "sa_saleorder_b", "sa_saleorder_b.idbaseunit=sa_b_baseunit.id", "false"));

            // A second aa_partner alias joined on the settlement customer, separate from
            // sa_partner, which joins on the order customer.
            mapping1.Add("SettleCustomer", ReportSqlBuilder.GetLeftTableMapping("aa_partner ", " left join  ", "sa_saleorder", "sa_saleorder.idsettleCustomer=SettleCustomer.id", "false"));

            mapping1.Add("saleMan", ReportSqlBuilder.GetLeftTableMapping("AA_Person", "left join", "sa_partner", "sa_partner.Idsaleman=saleMan.Id", "False"));
            mapping1.Add("saleDepartment", ReportSqlBuilder.GetLeftTableMapping("AA_Department", "left join", "sa_partner", "sa_partner.IdsaleDepartment=saleDepartment.Id", "false"));
            
            mapping1.Add("Project", ReportSqlBuilder.GetLeftTableMapping("AA_Project ", " left join ", "sa_saleorder_b", "sa_saleorder_b.idproject=Project.id", "false"));
            // Brand joins a subquery of enum items limited to one enum id, matched against
            // aa_inventory.productInfo.
            mapping1.Add("Brand", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')", " left join ", "aa_inventory", "Brand.ID=aa_inventory.productInfo", "false"));



            return mapping1;

        }
        /// <summary>
        /// Same alias set as the order map, but rooted at the delivery detail and header tables, so
        /// the report's column aliases keep working against deliveries.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> getSaleDelivery()
        {
            //生成模板下关键子表、关键实体字段和左连接表之间的映射关系
            Dictionary<string, Dictionary<string, string>> mapping1 = new Dictionary<string, Dictionary<string, string>>();


            mapping1.Add("sa_saledelivery_b", ReportSqlBuilder.GetLeftTableMapping("sa_saledelivery_b", " from ", "", "", "true"));

            mapping1.Add("sa_saledelivery", ReportSqlBuilder.GetLeftTableMapping("sa_saledelivery", " left join  ", "sa_saledelivery_b", "sa_saledelivery_b.idsaledeliverydto=sa_saledelivery.id", "false"));
            mapping1.Add("sa_voucherState", ReportSqlBuilder.GetLeftTableMapping("eap_enumitem ", " left join  ", "sa_saledelivery", "sa_voucherState.id=sa_saledelivery.voucherState", "false"));
            mapping1.Add("sa_partner", ReportSqlBuilder.GetLeftTableMapping("aa_partner ", " left join  ", "sa_saledelivery", "sa_saledelivery.idcustomer=sa_partner.id", "false"));
            mapping1.Add("sa_partner_district", ReportSqlBuilder.GetLeftTableMapping("aa_district ", " left join  ", "sa_partner", "sa_partner.iddistrict=sa_partner_district.id", "false"));
            mapping1.Add("sa_partnerclass", ReportSqlBuilder.GetLeftTableMapping("aa_partnerclass ", " left join  ", "sa_partner", "sa_partner.idpartnerclass=sa_partnerclass.id", "false"));
            mapping1.Add("sa_department", ReportSqlBuilder.GetLeftTableMapping("aa_department ", " left join  ", "sa_saledelivery", "sa_saledelivery.iddepartment=sa_department.id", "false"));
            mapping1.Add("sa_person", ReportSqlBuilder.GetLeftTableMapping("aa_person  ", " left join  ", "sa_saledelivery", "sa_saledelivery.idclerk=sa_person.id", "false"));

            mapping1.Add("sa_partner_person", ReportSqlBuilder.GetLeftTableMapping("aa_person  ", " left join  ", "sa_partner", "sa_partner.idsaleman=sa_partner_person.id", "false"));
            mapping1.Add("sa_partner_department", ReportSqlBuilder.GetLeftTableMapping("aa_department  ", " left join  ", "sa_partner", "sa_partner.idsaledepartment=sa_partner_department.id", "false"));
            mapping1.Add("sa_salecurrency", ReportSqlBuilder.GetLeftTableMapping("aa_currency ", " left join  ", "sa_saledelivery", "sa_saledelivery.idcurrency=sa_salecurrency.id", "false"));

          
            //子表打头
            mapping1.Add("aa_inventory", ReportSqlBuilder.GetLeftTableMapping("aa_inventory", " left join  ", "sa_saledelivery_b", "sa_saledelivery_b.idinventory=aa_inventory.id", "false"));

            mapping1.Add("aa_inventoryclass", ReportSqlBuilder.GetLeftTableMapping("aa_inventoryclass", " left join  ", "aa_inventory", "aa_inventory.idinventoryclass=aa_inventoryclass.id", "false"));
            mapping1.Add("sa_b_subunit", ReportSqlBuilder.GetLeftTableMapping("aa_unit ", " left join  ", "sa_saledelivery_b", "sa_saledelivery_b.idsubunit=sa_b_subunit.id", "false"));
            mapping1.Add("sa_b_baseunit", ReportSqlBuilder.GetLeftTableMapping("aa_unit ", " left join  ", "sa_saledelivery_b", "sa_saledelivery_b.idbaseunit=sa_b_baseunit.id", "false"));

  
            mapping1.Add("SettleCustomer", ReportSqlBuilder.GetLeftTableMapping("aa_partner ", " left join  ", "sa_saledelivery", "sa_saledelivery.idsettleCustomer=SettleCustomer.id", "false"));
            // SettleCustomerclass is chained through SettleCustomer, so it depends on that alias
            // being in the map.
            mapping1.Add("SettleCustomerclass", ReportSqlBuilder.GetLeftTableMapping("aa_partnerclass ", " left join  ", "SettleCustomer", "SettleCustomer.idpartnerclass=SettleCustomerclass.id", "false"));
                       
            mapping1.Add("saleMan", ReportSqlBuilder.GetLeftTableMapping("AA_Person", "left join", "sa_partner", "sa_partner.Idsaleman=saleMan.Id", "False"));
            mapping1.Add("saleDepartment", ReportSqlBuilder.GetLeftTableMapping("AA_Department", "left join", "sa_partner", "sa_partner.IdsaleDepartment=saleDepartment.Id", "false"));

            mapping1.Add("Project", ReportSqlBuilder.GetLeftTableMapping("AA_Project ", " left join ", "sa_saledelivery_b", "sa_saledelivery_b.idproject=Project.id", "false"));
            mapping1.Add("Brand", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')", " left join ", "aa_inventory", "Brand.ID=aa_inventory.productInfo", "false"));





            return mapping1;
        }

        /// <summary>
        /// Stock out-record map; the aliases match the sales maps so that shared report columns
        /// resolve here too.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> getstRecord()
        {
            
            //生成模板下关键子表、关键实体字段和左连接表之间的映射关系
            Dictionary<string, Dictionary<string, string>> mapping1 = new Dictionary<string, Dictionary<string, string>>();


            mapping1.Add("st_rdrecord_b", ReportSqlBuilder.GetLeftTableMapping("st_rdrecord_b", " from ", "", "", "true"));
            // The header is inner-joined with the same direction and voucher type filter as
            // GetAssociateSaleDispatchDetailIds, so rows outside those vouchers drop out of the
            // report itself.
            mapping1.Add("st_rdrecord", ReportSqlBuilder.GetLeftTableMapping("st_rdrecord", " inner join  ", "st_rdrecord_b,st_rdrecord_b", "st_rdrecord_b.idrdrecorddto=st_rdrecord.id and st_rdrecord.rddirectionflag=0 and  ( IDVoucherType='BB007F33-C0F0-4A19-8588-1E0E314D1F56' or IDVoucherType='EB475F0D-3379-4568-BB37-77877E830594') ", "false"));
            mapping1.Add("sa_voucherState", ReportSqlBuilder.GetLeftTableMapping("eap_enumitem ", " left join  ", "st_rdrecord", "sa_voucherState.id=st_rdrecord.voucherState", "false"));
            // sa_partner joins on st_rdrecord.idpartner, matching the idcustomer-to-idpartner
            // rename applied to the dispatch where clause.
            mapping1.Add("sa_partner", ReportSqlBuilder.GetLeftTableMapping("aa_partner ", " left join  ", "st_rdrecord", "st_rdrecord.idpartner=sa_partner.id", "false"));
            mapping1.Add("sa_partner_district", ReportSqlBuilder.GetLeftTableMapping("aa_district ", " left join  ", "sa_partner", "sa_partner.iddistrict=sa_partner_district.id", "false"));
            mapping1.Add("sa_partnerclass", ReportSqlBuilder.GetLeftTableMapping("aa_partnerclass ", " left join  ", "sa_partner", "sa_partner.idpartnerclass=sa_partnerclass.id", "false"));
            mapping1.Add("sa_department", ReportSqlBuilder.GetLeftTableMapping("aa_department ", " left join  ", "st_rdrecord", "st_rdrecord.iddepartment=sa_department.id", "false"));
            mapping1.Add("sa_person", ReportSqlBuilder.GetLeftTableMapping("aa_person  ", " left join  ", "st_rdrecord", "st_rdrecord.idclerk=sa_person.id", "false"));

            mapping1.Add("sa_partner_person", ReportSqlBuilder.GetLeftTableMapping("aa_person  ", " left join  ", "sa_partner", "sa_partner.idsaleman=sa_partner_person.id", "false"));
            mapping1.Add("sa_partner_department", ReportSqlBuilder.GetLeftTableMapping("aa_department  ", " left join  ", "sa_partner", "sa_partner.idsaledepartment=sa_partner_department.id", "false"));
            mapping1.Add("sa_salecurrency", ReportSqlBuilder.GetLeftTableMapping("aa_currency ", " left join  ", "st_rdrecord", "st_rdrecord.idcurrency=sa_salecurrency.id", "false"));


            //子表打头
            mapping1.Add("aa_inventory", ReportSqlBuilder.GetLeftTableMapping("aa_inventory", " left join  ", "st_rdrecord_b", "st_rdrecord_b.idinventory=aa_inventory.id", "false"));





            mapping1.Add("aa_inventoryclass", ReportSqlBuilder.GetLeftTableMapping("aa_inventoryclass", " left join  ", "aa_inventory", "aa_inventory.idinventoryclass=aa_inventoryclass.id", "false"));
            mapping1.Add("sa_b_baseunit", ReportSqlBuilder.GetLeftTableMapping("aa_unit ", " left join  ", "st_rdrecord_b", "st_rdrecord_b.idbaseunit=sa_b_baseunit.id", "false"));
            mapping1.Add("sa_b_subunit", ReportSqlBuilder.GetLeftTableMapping("aa_unit ", " left join  ", "st_rdrecord_b", "st_rdrecord_b.idsubunit=sa_b_subunit.id", "false"));

            // The settlement customer comes from the record header's idsettleCustomer column.
            mapping1.Add("SettleCustomer", ReportSqlBuilder.GetLeftTableMapping("aa_partner ", " left join  ", "st_rdrecord", "st_rdrecord.idsettleCustomer=SettleCustomer.id", "false"));
            mapping1.Add("SettleCustomerclass", ReportSqlBuilder.GetLeftTableMapping("aa_partnerclass ", " left join  ", "SettleCustomer", "SettleCustomer.idpartnerclass=SettleCustomerclass.id", "false"));

            mapping1.Add("saleMan", ReportSqlBuilder.GetLeftTableMapping("AA_Person", "left join", "sa_partner", "sa_partner.Idsaleman=saleMan.Id", "False"));
            mapping1.Add("saleDepartment", ReportSqlBuilder.GetLeftTableMapping("AA_Department", "left join", "sa_partner", "sa_partner.IdsaleDepartment=saleDepartment.Id", "False"));

            mapping1.Add("Project", ReportSqlBuilder.GetLeftTableMapping("AA_Project ", " left join ", "st_rdrecord_b", "st_rdrecord_b.idProject=Project.id", "false"));
            mapping1.Add("Brand", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')", " left join ", "aa_inventory", "Brand.ID=aa_inventory.productInfo", "false"));

            return mapping1;
        }

        /// <summary>
        /// Sales invoice map with the same aliases, rooted at sa_saleinvoice_b and its header.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> getSaleInvoice()
        {
            //生成模板下关键子表、关键实体字段和左连接表之间的映射关系
            Dictionary<string, Dictionary<string, string>> mapping1 = new Dictionary<string, Dictionary<string, string>>();


            mapping1.Add("sa_saleinvoice_b", ReportSqlBuilder.GetLeftTableMapping("sa_saleinvoice_b", " from ", "", "", "true"));

            mapping1.Add("sa_saleinvoice", ReportSqlBuilder.GetLeftTableMapping("sa_saleinvoice", " left join  ", "sa_saleinvoice_b", "sa_saleinvoice_b.idsaleinvoicedto=sa_saleinvoice.id", "false"));
            mapping1.Add("sa_voucherState", ReportSqlBuilder.GetLeftTableMapping("eap_enumitem ", " left join  ", "sa_saleinvoice", "sa_voucherState.id=sa_saleinvoice.voucherState", "false"));
            mapping1.Add("sa_partner", ReportSqlBuilder.GetLeftTableMapping("aa_partner ", " left join  ", "sa_saleinvoice", "sa_saleinvoice.idcustomer=sa_partner.id", "false"));
            mapping1.Add("sa_partner_district", ReportSqlBuilder.GetLeftTableMapping("aa_district ", " left join  ", "sa_partner", "sa_partner.iddistrict=sa_partner_district.id", "false"));
            mapping1.Add("sa_partnerclass", ReportSqlBuilder.GetLeftTableMapping("aa_partnerclass ", " left join  ", "sa_partner", "sa_partner.idpartnerclass=sa_partnerclass.id", "false"));
            mapping1.Add("sa_department", ReportSqlBuilder.GetLeftTableMapping("aa_department ", " left join  ", "sa_saleinvoice", "sa_saleinvoice.iddepartment=sa_department.id", "false"));
            mapping1.Add("sa_person", ReportSqlBuilder.GetLeftTableMapping("aa_person  ", " left join  ", "sa_saleinvoice", "sa_saleinvoice.idclerk=sa_person.id", "false"));

            mapping1.Add("sa_partner_person", ReportSqlBuilder.GetLeftTableMapping("aa_person  ", " left join  ", "sa_partner", "sa_partner.idsaleman=sa_partner_person.id", "false"));
            mapping1.Add("sa_partner_department", ReportSqlBuilder.GetLeftTableMapping("aa_department  ", " left join  ", "sa_partner", "sa_partner.idsaledepartment=sa_partner_department.id", "false"));
            mapping1.Add("sa_salecurrency", ReportSqlBuilder.GetLeftTableMapping("aa_currency ", " left join  ", "sa_saleinvoice", "sa_saleinvoice.idcurrency=sa_salecurrency.id", "false"));

            //子表打头
            mapping1.Add("aa_inventory", ReportSqlBuilder.GetLeftTableMapping("aa_inventory", " left join  ", "sa_saleinvoice_b", "sa_saleinvoice_b.idinventory=aa_inventory.id", "false"));

            mapping1.Add("aa_inventoryclass", ReportSqlBuilder.GetLeftTableMapping("aa_inventoryclass", " left join  ", "aa_inventory", "aa_inventory.idinventoryclass=aa_inventoryclass.id", "false"));
            mapping1.Add("sa_b_subunit", ReportSqlBuilder.GetLeftTableMapping("aa_unit ", " left join  ", "sa_saleinvoice_b", "sa_saleinvoice_b.idsubunit=sa_b_subunit.id", "false"));
            mapping1.Add("sa_b_baseunit", ReportSqlBuilder.GetLeftTableMapping("aa_unit ", " left join  ", "sa_saleinvoice_b", "sa_saleinvoice_b.idbaseunit=sa_b_baseunit.id ", "false"));

            mapping1.Add("SettleCustomer", ReportSqlBuilder.GetLeftTableMapping("aa_partner ", " left join  ", "sa_saleinvoice", "sa_saleinvoice.idsettleCustomer=SettleCustomer.id", "false"));
            mapping1.Add("SettleCustomerclass", ReportSqlBuilder.GetLeftTableMapping("aa_partnerclass ", " left join  ", "SettleCustomer", "SettleCustomer.idpartnerclass=SettleCustomerclass.id", "false"));

            mapping1.Add("saleMan", ReportSqlBuilder.GetLeftTableMapping("AA_Person", "left join", "sa_partner", "sa_partner.Idsaleman=saleMan.Id", "False"));
            mapping1.Add("saleDepartment", ReportSqlBuilder.GetLeftTableMapping("AA_Department", "left join", "sa_partner", "sa_partner.IdsaleDepartment=saleDepartment.Id", "False"));

            mapping1.Add("Project", ReportSqlBuilder.GetLeftTableMapping("AA_Project ", " left join ", "sa_saleinvoice_b", "sa_saleinvoice_b.idproject=Project.id", "false"));
            mapping1.Add("Brand", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')", " left join ", "aa_inventory", "Brand.ID=aa_inventory.productInfo", "false"));





            return mapping1;
        }

        /// <summary>
        /// 返回劳务成本Where过滤条件
        /// 特殊说明，此过滤条件单位如果过滤掉，并不会影响行数，因此为SQLWHERE类型
        /// </summary>
        protected static string returnInventoryFilter(string IsLaborCost, string mainTable)
        {
            // A single space, not empty, so appending it never joins two tokens together.
            string strInventoryFilter = " ";

            switch (IsLaborCost)
            {
                case "01"://全部
                    break;
                case "02":// 非劳务
                    strInventoryFilter = @" and exists(select id from AA_Inventory  temInventory where {mainTable}.idinventory=temInventory.id 
and temInventory.IsLaborCost=0) ";
                    break;
                case "03":// 劳务
                    strInventoryFilter = @" and exists(select id from AA_Inventory  temInventory where {mainTable}.idinventory=temInventory.id 
and temInventory.IsLaborCost=1) ";
                    break;
            }
            // The literals are verbatim, not interpolated, so {mainTable} is plain text that this
            // Replace fills in.
            return strInventoryFilter.Replace("{mainTable}", mainTable);
        }
    }
}
