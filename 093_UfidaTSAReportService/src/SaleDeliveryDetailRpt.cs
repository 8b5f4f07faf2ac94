/*
 * Builds the SQL text for a detail report of sales delivery rows, on top of a detail-report
 * template base class. InitReportSqlContext fills the inherited sqlContext with computed columns,
 * derived outbound-record tables and a data-authorization column map. GetLeftJoinDictionary maps
 * every table alias the report can use to its table, join keyword, the alias it depends on and its
 * join condition. GetReportSql then joins the template's select, join, where and order-by pieces
 * with its own joins and filters into one string. The filters it uses depend on how the report was
 * opened: by drilling in from another report, under full-view management arguments, or from an
 * ordinary search plan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.Base.Report;
using System.Data.Common;
using System.Web;
using Ufida.T.BAP.Util;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Aop;
using Ufida.T.SCM.Base;


namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// Title:销货出库明细表
    /// </summary>
    public class SaleDeliveryDetailRpt : DetailReportTemplateBase
    {
        /// <summary>
        /// Builds the report SQL in this order: select list, extra key columns, the template joins,
        /// the joins this method adds, a where clause, option filters, DataAuthSql and OrderBySql.
        /// It ends by rewriting CollaborateInfo pseudo-conditions into real column tests. It reads
        /// sqlContext and queryContext, and it also writes default sort settings back into
        /// sqlContext when none were given.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // ============================================获得基本sql进行面向数据访问方式转换============================================//
            StringBuilder ReportSql = new StringBuilder("select ");
            // 对基本Sql进行面向数据访问方式转换
            ReportSql.Append(sqlResult.SelectSql);
            // 如果主表或明细表Id没选择,则加上Id
            if (!sqlResult.SelectSql.ToLower().Contains("saledeliverydetaildto.id "))
            {
                // The lower-cased select text is searched with a trailing space, so a column such
                // as "saledeliverydetaildto.idinventory" does not count as the detail id. When the
                // detail id is missing it is added as detailID. Only when the detail id is already
                // selected does the else branch check for the header id and add it as voucherID.
                ReportSql.Append(",SaleDeliveryDetailDTO.id detailID");
            }
            else if (!sqlResult.SelectSql.ToLower().Contains("saledelivery.id "))
            {
                ReportSql.Append(",SaleDelivery.id voucherID");
            }
            if (!sqlResult.SelectSql.ToLower().Contains("SaleDeliveryDetailDTO.Code"))
            {
                ReportSql.Append(",SaleDeliveryDetailDTO.Code SaleDeliveryDetailDTOCode ");
            }
            // JoinSql is appended first. The builder is then replaced by whatever
            // SASqlHelper.SetJoin returns, so every later append and Replace acts on that returned
            // builder.
            ReportSql.Append(sqlResult.JoinSql);
            ReportSql = SASqlHelper.SetJoin(sqlResult, ReportSql, "SaleDeliveryDetailDTO");
            // The filters below all refer to SaleDelivery columns. When the lower-cased template
            // joins never mention "saledelivery.", the header table is joined here by hand, using
            // a left join on idSaleDeliveryDTO.
            if (!sqlResult.JoinSql.ToLower().Contains("saledelivery."))
            {
                ReportSql.Append(" left join SA_SaleDelivery as SaleDelivery on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id ");
            }
            // 源单类型
            if (sqlContext.SearchPlanInfo.SearchPlanItems["SourceVoucherType.id"] != null)
            {
                // The source-type filter further down refers to SourceVoucherType.id. This join is
                // added only when the search plan has that item and the template has not already
                // joined the alias, so the alias is never joined twice.
                if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("SourceVoucherType"))
                {
                    ReportSql.Append(" left join SM_VoucherType as SourceVoucherType on SaleDeliveryDetailDTO.idsourcevouchertype=SourceVoucherType.id ");
                }
            }
            // GetOptionSql and the isLaborCost filter test Inventory columns, so the inventory
            // table is joined when the template left it out. As an inner join it drops any detail
            // row whose idinventory matches no inventory row.
            if (!sqlResult.JoinSql.ToLower().Contains("aa_inventory"))
            {
                ReportSql.AppendLine("inner join aa_inventory  as inventory on SaleDeliveryDetailDTO.idinventory=inventory.id");
            }

            // The SaleDelivery join condition in GetLeftJoinDictionary carries a
            // {CustomerRelativities} placeholder, and every path here replaces it, so the braces
            // never reach the database. Both comparisons ignore case. The first listed value
            // requires customer and settle customer to be equal, the second requires them to
            // differ, and any other value or a missing item leaves a blank.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_Relativities.id"] != null)
            {
                if (string.Compare(sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_Relativities.id"].BeginValue, "B961675C-348B-4BF8-A265-621A58060685", true) == 0)
                {
                    ReportSql.Replace("{CustomerRelativities}", " and SaleDelivery.idcustomer = SaleDelivery.idsettleCustomer");
                }
                else if (string.Compare(sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_Relativities.id"].BeginValue, "20F49536-D0FF-4FB8-9C7A-CD2C7101054B", true) == 0)
                {
                    ReportSql.Replace("{CustomerRelativities}", " and SaleDelivery.idcustomer <> SaleDelivery.idsettleCustomer");
                }
                else
                {
                    ReportSql.Replace("{CustomerRelativities}", " ");
                }
            }
            else
            {
                ReportSql.Replace("{CustomerRelativities}", " ");
            }
            // whereSql starts as the template's where text. The drill-in branches overwrite it
            // completely, while the other branches only append to it.
            string whereSql = sqlResult.WhereSql;
            if (sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"] != null)
            {
                string isStatus = sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"].BeginValue;
            }
            if (sqlContext.SearchPlanInfo.SearchPlanItems["BackVoucherState"] != null)
            {
                string isStatus = sqlContext.SearchPlanInfo.SearchPlanItems["BackVoucherState"].BeginValue;
            }
            // Associate and AssociateQuery mean the report was opened from another report. The
            // source report name is taken from the query string and written into queryContext
            // before ExecuteAssociate runs, so the associate service resolves against that source.
            // The resulting DetailIDSql is a subquery text that is placed inside "in (...)".
            if (sqlContext.ReportSearchType == ReportSearchType.Associate || sqlContext.ReportSearchType == ReportSearchType.AssociateQuery)
            {
                IReportAssociate reportAssociate = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;
                //销货对账单中指回到销货单明细
                queryContext.ReportName = sqlContext.QueryString["SourceReportName"];
                string detailIDSql = reportAssociate.ExecuteAssociate(this.queryContext).DetailIDSql;
                // From the sum report, dataType tells which kind of figure was opened. For the
                // return quantities, rows are matched on sourceVoucherDetailId with
                // isCounteractDelivery=0. For the counteract quantities, the same match is used
                // with isCounteractDelivery=1. Any other dataType matches on the detail id, and a
                // null dataType keeps the template where text. For example, "returnSubQuantity"
                // gives " where SaleDeliveryDetailDTO.sourceVoucherDetailId in ( <detailIDSql>)
                // and SaleDelivery.isCounteractDelivery=0 ".
                if (queryContext.ReportName.CompareTo("SA_SaleDeliverySumRpt") == 0)
                {
                    object dataType = sqlContext.QueryString["dataType"];
                    if (dataType != null)
                    {
                        string type = dataType.ToString();
                        if (type.CompareTo("returnBaseQuantity") == 0 || type.CompareTo("returnSubQuantity") == 0)
                        {
                            whereSql = " where SaleDeliveryDetailDTO.sourceVoucherDetailId in ( " + detailIDSql + ")";
                            whereSql = whereSql + " and   SaleDelivery.isCounteractDelivery=0 ";
                        }
                        else if (type.CompareTo("counteractDeliveryBaseQuantity") == 0 || type.CompareTo("counteractDeliverySubQuantity") == 0)
                        {
                            whereSql = " where SaleDeliveryDetailDTO.sourceVoucherDetailId in ( " + detailIDSql + ")";
                            whereSql = whereSql + "   and SaleDelivery.isCounteractDelivery=1 ";
                        }
                        else
                        {
                            whereSql = " where SaleDeliveryDetailDTO.id in (" + detailIDSql + ")";
                        }
                    }
                }
                else if (queryContext.ReportName.CompareTo("RE_StoreRunSumRpt") == 0)
                {
                    /*
                     * 出库单汇总表-》销货单明细
                     * 需要获取销售日期，
                     * 实际成本控制类型,
                     * 非实际成本类型，
                     * 单据状态,
                     * 营销组织
                     * 是否将子营销组织单据统计在内，
                     * 仅搜索营销组织下一级子营销组织(0不仅搜索营销组织下一级子营销组织1仅搜索营销组织下一级子营销组织)
                     */
                    ReportAssociateResult associateResult = reportAssociate.ExecuteAssociate(this.queryContext);
                    // For the store-run sum source, ExecuteAssociate is called again. The filter
                    // is rebuilt from named entries of DetailIDSqlOfDict instead of a detail id
                    // list. Each key that is absent leaves its variable null, and a null or empty
                    // value adds no condition.
                    string voucherBeginDate = null;
                    string voucherEndDate = null;
                    string costPriceTypeID = null;
                    string notCostPriceTypeID = null;
                    string voucherState = null;
                    string marketingOrgan = null;
                    string isSubMarketingOrgan = null;
                    string OnlySearchChild = null;
                    //部门
                    string departmentIDs = null;

                    if (associateResult.DetailIDSqlOfDict.ContainsKey("voucherBeginDate"))
                    {
                        voucherBeginDate = associateResult.DetailIDSqlOfDict["voucherBeginDate"];
                    }
                    if (associateResult.DetailIDSqlOfDict.ContainsKey("voucherEndDate"))
                    {
                        voucherEndDate = associateResult.DetailIDSqlOfDict["voucherEndDate"];
                    }
                    if (associateResult.DetailIDSqlOfDict.ContainsKey("costPriceType"))
                    {
                        costPriceTypeID = associateResult.DetailIDSqlOfDict["costPriceType"];
                    }
                    if (associateResult.DetailIDSqlOfDict.ContainsKey("notCostPriceType"))
                    {
                        notCostPriceTypeID = associateResult.DetailIDSqlOfDict["notCostPriceType"];
                    }
                    if (associateResult.DetailIDSqlOfDict.ContainsKey("voucherState"))
                    {
                        voucherState = associateResult.DetailIDSqlOfDict["voucherState"];
                    }
                    if (associateResult.DetailIDSqlOfDict.ContainsKey("MarketingOrgan"))
                    {
                        marketingOrgan = associateResult.DetailIDSqlOfDict["MarketingOrgan"];
                    }
                    if (associateResult.DetailIDSqlOfDict.ContainsKey("isSubMarketingOrgan"))
                    {
                        isSubMarketingOrgan = associateResult.DetailIDSqlOfDict["isSubMarketingOrgan"];
                    }
                    if (associateResult.DetailIDSqlOfDict.ContainsKey("OnlySearchChild"))
                    {
                        OnlySearchChild = associateResult.DetailIDSqlOfDict["OnlySearchChild"];
                    }
                    //部门
                    if (associateResult.DetailIDSqlOfDict.ContainsKey("departmentIDs"))
                    {
                        departmentIDs = associateResult.DetailIDSqlOfDict["departmentIDs"];
                    }
                    // Starting from "where 1=1" lets every optional condition begin with " and ".
                    // Single quotes in the date and state values are doubled before being embedded
                    // in literals, so a state value x'y becomes 'x''y'.
                    whereSql = " where 1=1";
                    if (voucherBeginDate != null && voucherBeginDate != "")
                    {
                        whereSql = whereSql + " and SaleDelivery.voucherdate>='" + voucherBeginDate.Replace("'", "''") + "'";
                    }
                    if (voucherEndDate != null && voucherEndDate != "")
                    {
                        whereSql = whereSql + " and SaleDelivery.voucherdate<='" + voucherEndDate.Replace("'", "''") + "'";
                    }
                    if (voucherState != null && voucherState != "")
                    {
                        whereSql = whereSql + " and SaleDelivery.voucherstate='" + voucherState.Replace("'", "''") + "'";
                    }
                    //部门
                    if (departmentIDs != null && departmentIDs != "")
                    {
                        // departmentIDs is inserted unchanged into in(...). isnull replaces a
                        // missing department with a fixed GUID, so those rows are still tested
                        // against the list rather than producing a null comparison.
                        whereSql = whereSql + " and isnull(SaleDelivery.iddepartment,'00000000-0000-0000-0000-000000000000') in(" + departmentIDs + ")";
                    }

                    // A null organ list becomes "" so the Contains calls below cannot throw.
                    // Upper-casing it lets them match the upper-case GUID literals. An explicit
                    // organ list is used only when both flags are "0". Otherwise, if the list
                    // contains the listed parent GUID, isSubMarketingOrgan "1" takes all of its
                    // sons and OnlySearchChild "1" does the same but excludes rows where IDson
                    // equals IDParent. If neither case applies, no organ filter is added.
                    marketingOrgan = (marketingOrgan ?? "").ToUpper();
                    if (marketingOrgan != "" && isSubMarketingOrgan == "0" && OnlySearchChild == "0")
                    {
                        whereSql = whereSql + " and SaleDelivery.idmarketingorgan in(" + marketingOrgan + ")";
                    }
                    else if (marketingOrgan.Contains("4AD74463-E871-4DC1-BEB0-6E6EAA0A6386") && isSubMarketingOrgan == "1")
                    {
                        whereSql += " and SaleDelivery.idmarketingorgan in(select distinct IDson from AA_ParentMarketingOrgan where IDParent = '4AD74463-E871-4DC1-BEB0-6E6EAA0A6386')";
                    }
                    else if (marketingOrgan.Contains("4AD74463-E871-4DC1-BEB0-6E6EAA0A6386") && OnlySearchChild == "1")
                    {
                        whereSql += " and SaleDelivery.idmarketingorgan in( select IDson from AA_ParentMarketingOrgan where IDParent = '4AD74463-E871-4DC1-BEB0-6E6EAA0A6386' and IDParent!=IDson )";
                    }
                }
                else
                {
                    // Any other source report is matched on the detail ids returned by the
                    // associate service.
                    whereSql = " where SaleDeliveryDetailDTO.id in (" + detailIDSql + ")";
                }
            }
            else
            {
                //全局权限控制：营销组织、销售日期、客户类型
                if (SASqlHelper.GetManageFullViewArgu(sqlContext) == true)
                {
                    //处理权限字段
                    string manageFullWhere = string.Empty;
                    // Under full view, AnalyManageFullViewArgu produces conditions over the
                    // voucher date, marketing organ and customer type columns, and they are
                    // appended to the template where text. An inventoryID from the query string is
                    // embedded with its quotes doubled. The voucher state is always pinned to the
                    // one listed GUID in this branch.
                    manageFullWhere = SASqlHelper.AnalyManageFullViewArgu("SaleDelivery.VoucherDate",
                        "SaleDelivery.IdMarketingOrgan",
                        "SaleDelivery_Customer.CustomerType",
                        true);
                    whereSql += manageFullWhere;
                    if (!string.IsNullOrEmpty(sqlContext.QueryString["inventoryID"]))
                    {
                        whereSql = whereSql + " and idinventory='" + sqlContext.QueryString["inventoryID"].Replace("'", "''") + "'";
                    }
                    whereSql += " and voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' ";
                }
                else
                {
                    //选择子营销组织
                    whereSql = SASqlHelper.GetChildMarketingOrganSql("SaleDelivery.IdMarketingOrgan", whereSql, sqlContext.SearchPlanInfo);

                    // The isLaborCost item works as a three-way switch: "01" adds no filter, "02"
                    // keeps rows whose inventory is not labor cost (0), and "03" keeps only labor
                    // cost (1). Any other value also adds no filter.
                    if (sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"] != null)
                    {
                        string temp = sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"].BeginValue;
                        switch (temp)
                        {
                            case "01":
                                break;
                            case "02":
                                whereSql += " and Inventory.isLaborCost=0 ";
                                break;
                            case "03":
                                whereSql += " and Inventory.isLaborCost=1 ";
                                break;
                        }

                    }

                    // 销货出库明细表增加缺少效期相关的条件过滤(检索方案/xml/表格)
                    string expiryWhereSql = SCMHelper.GetExpiryWhereSql(sqlContext);
                    // Expiry-related conditions from SCMHelper are appended as returned, and an
                    // empty string adds nothing.
                    whereSql += expiryWhereSql;



                    // Unless ContainRetailCustomer has a BeginValue of exactly "1", deliveries
                    // whose customer is an aa_partner row with SellCustomer=1 are excluded. When
                    // the item is absent, no exclusion is made.
                    if (sqlContext.SearchPlanItems["ContainRetailCustomer"] != null)
                    {
                        if (!"1".Equals(sqlContext.SearchPlanItems["ContainRetailCustomer"].BeginValue))
                        {
                            string rule5Sql = " AND ( not exists " +
                                              " (select id from aa_partner where SellCustomer=1 and SaleDelivery.idcustomer = aa_partner.id) )";
                            whereSql += rule5Sql;
                        }
                    }
                    // 检索方案查询条件
                    whereSql = SASqlHelper.SetWhere(sqlContext, new StringBuilder(whereSql)).ToString();
                }
            }
            // The option filters are appended in every branch, including the drill-in ones, and
            // only when GetOptionSql returns a non-empty string.
            string optionSql = GetOptionSql();
            if (!string.IsNullOrEmpty(optionSql))
            {
                whereSql += optionSql;
            }
            // 判断明细是否被赠送_销货退货
            if ((sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_IsCancel.id"] != null) && (sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_IsCancel.id"].BeginValue == "Settle"))
            {
                whereSql += " OR SaleDeliveryDetailDTO.isPresent=1";
            }

            // BeginValue is lower-cased before comparison, so the input's case does not matter.
            // The first two listed values each widen the filter to a pair of source types, and the
            // third matches only itself. Any other value adds nothing here, although the join
            // above may still have been added.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["SourceVoucherType.id"] != null)
            {
                if (sqlContext.SearchPlanInfo.SearchPlanItems["SourceVoucherType.id"].BeginValue.ToLower() == "5794d3dd-7fe4-4b5c-af53-d21ddc13bf16")
                {
                    whereSql += @" and ( SourceVoucherType.id = '201720E7-82F9-4C1F-AEA9-0892A121EACD'or SourceVoucherType.id ='5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16') ";
                }
                else if (sqlContext.SearchPlanInfo.SearchPlanItems["SourceVoucherType.id"].BeginValue.ToLower() == "bb007f33-c0f0-4a19-8588-1e0e314d1f56")
                {
                    whereSql += @" and SourceVoucherType.id in('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594') ";
                }
                else if (sqlContext.SearchPlanInfo.SearchPlanItems["SourceVoucherType.id"].BeginValue.ToLower() == "dd4f2c12-2ba7-4a04-9e4d-4f5d42a0c193")
                {
                    whereSql += @" and SourceVoucherType.id ='dd4f2c12-2ba7-4a04-9e4d-4f5d42a0c193' ";
                }
            }

            // DataAuthSql follows the where text directly, so it must begin with its own
            // connective.
            ReportSql.Append(whereSql);
            ReportSql.Append(sqlResult.DataAuthSql);

            //无排序时，第一列排序    
            if (sqlContext.SortColumnDict == null || sqlContext.SortColumnDict.Count <= 0)
            {
                // When no sort is given, a default order is stored in sqlContext: saleDeliveryCode
                // ascending if the select list mentions it (a case-sensitive test), then the
                // detail code ascending. The detail code uses the SaleDeliveryDetailDTOCode alias
                // that may have been added to the select list above.
                sqlContext.IsCustomizeOrder = true;
                if (sqlContext.SortColumnDict == null)
                {
                    sqlContext.SortColumnDict = new DictionaryWithInsert<string, string>();
                }
                if (sqlResult.SelectSql.Contains("saleDeliveryCode"))
                {
                    sqlContext.SortColumnDict.Add("saleDeliveryCode", "asc");
                }
                sqlContext.SortColumnDict.Add("SaleDeliveryDetailDTOCode", "asc");
            }
            ReportSql.Append(sqlResult.OrderBySql);
            // CollaborateInfo is not a real column. Search-plan conditions written as
            // CollaborateInfo='00' become "no collaborate voucher code and a null collaborate
            // state", and '01' becomes the opposite. Replace is case-sensitive and needs the exact
            // text, so a condition with different spacing or casing is left as it is.
            ReportSql.Replace("SaleDelivery.CollaborateInfo='00'", "(isnull(SaleDelivery.collaboratevouchercode, '') = '' And  SaleDelivery.CollaborateState is null) ")
                .Replace("SaleDelivery.CollaborateInfo='01'", "(isnull(SaleDelivery.collaboratevouchercode, '') <> '' or  SaleDelivery.CollaborateState is not null)");

            return ReportSql.ToString();
        }

        /// <summary>
        /// base.InitReportSqlContext runs first to set up sqlContext. This override then adds to
        /// SpecialFields and FieldsAndLeftTablesMappingInfo and sets DataAuthFieldMapping, and it
        /// returns that same sqlContext rather than a new object.
        /// </summary>
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext queryContext)
        {
            base.InitReportSqlContext(queryContext);
            // 新增字段
            string systemSaleDeliveryDTOName = HttpContext.GetGlobalResourceObject("SA", "ClientTip_Common_SaleDelivery").ToString();
            string systemOrigSaleDeliveryEditName = HttpContext.GetGlobalResourceObject("SA", "ClientTip_Common_OrigSaleDeliveryEdit").ToString();
            // VoucherType labels rows dated before SASqlHelper.GetSysBeginDate() with the
            // OrigSaleDeliveryEdit resource text and all other rows with the SaleDelivery resource
            // text. Both texts are embedded in the CASE expression as string literals.
            sqlContext.SpecialFields.Add("VoucherType",
                "(case when SaleDelivery.voucherdate <'"
                + SASqlHelper.GetSysBeginDate() + "' then '" + systemOrigSaleDeliveryEditName + @"' 
                                                                 else '" + systemSaleDeliveryDTOName + "' end)");

            // 获取RDRecord的表名
            sqlContext.FieldsAndLeftTablesMappingInfo["SaleDispatchStatus"] = ReportSqlBuilder.GetLeftTableMapping(
                @"(select sum(isnull(RDRecordSR.baseQuantity,0)) basequantity,
                          RDRecordSR.idSaleDeliveryDetailDTO as idRDRecordDetailDTO,
                          isnull(sum(RDRecordDetail.baseQuantity), 0) as rdBaseQuantity,
                          isnull(sum(RDRecordDetail.taxSaleAmount), 0) as rdTaxSaleAmount,
                          isnull(sum(RDRecordDetail.amount), 0) as rdCostAmount,
                          isnull(sum(RDRecordDetail.dispatchAdjust), 0) as rdAdjustAmount
                  from ST_RDRecord RDRecord
                      inner join SA_SaleDeliverySourceRelation RDRecordSR on RDRecordSR.sourceVoucherId = RDRecord.id
                      inner join SA_SaleDelivery_b SD on SD.id = RDRecordSR.idSaleDeliveryDetailDTO
                      inner join ST_RDRecord_b RDRecordDetail on RDRecordDetail.idRDRecordDTO = RDRecord.id
                  where (SD.sourceVoucherCode = RDRecord.code or  SD.sourceVoucherCode is null)
                  group by RDRecordSR.idSaleDeliveryDetailDTO)",
                "left join",
                "SaleDeliveryDetailDTO",
                "SaleDeliveryDetailDTO.id=SaleDispatchStatus.idRDRecordDetailDTO",
                "false");

            // 出库信息
            sqlContext.FieldsAndLeftTablesMappingInfo["rdRecordByOrder"] = ReportSqlBuilder.GetLeftTableMapping(
                @"(select rdRecordSrcRelation.sourceVoucherDetailId,
                        isnull(sum(rdRecordDetail.taxSaleAmount), 0) as taxSaleAmount,
                        isnull(sum(rdRecordDetail.amount), 0) as costAmount,
                        isnull(sum(rdRecordDetail.dispatchAdjust), 0) as adjustAmount
	             from ST_RDRecordSourceRelation rdRecordSrcRelation
                   inner join ST_RDRecord rdRecord on rdRecord.id = rdRecordSrcRelation.voucherid
                   inner join ST_RDRecord_b rdRecordDetail on rdRecordDetail.id = rdRecordSrcRelation.idRDRecordDetailDTO
                   inner join SA_SaleDelivery_b saleDeliverydetail on saleDeliverydetail.id = rdRecordSrcRelation.sourceVoucherDetailId
                 where isnull(saleDeliverydetail.quantity, 0) * isnull(rdRecordSrcRelation.quantity, 0) > 0
	             group by rdRecordSrcRelation.sourceVoucherDetailId)",
                "left join",
                "SaleDeliveryDetailDTO",
                "rdRecordByOrder.sourceVoucherDetailId = SaleDeliveryDetailDTO.Id",
                "false");

            // 特殊字段
            sqlContext.SpecialFields["saleOutAmount"] = @"(case 
                       --先出库后销货，取(按销货单数量/出库单数量) * 出库单含税销售金额
                       when SaleDelivery.idsourcevouchertype = 'bb007f33-c0f0-4a19-8588-1e0e314d1f56' or SaleDelivery.idsourcevouchertype = 'EB475F0D-3379-4568-BB37-77877E830594'
                           then (SaleDeliveryDetailDTO.baseQuantity / SaleDispatchStatus.rdBaseQuantity) * SaleDispatchStatus.rdTaxSaleAmount
                       --先销货后出库，取出库单含税销售金额合计
                       else rdRecordByOrder.taxSaleAmount
                   end)";

            // saleOutAmount and saleOutCost take their values from the two derived tables
            // registered just above. For the two listed source types, the delivery's share of the
            // grouped outbound quantity scales the outbound figures. For example, baseQuantity 4,
            // rdBaseQuantity 10, rdCostAmount 200 and rdAdjustAmount 20 give 0.4 × 220 = 88. Any
            // other source type uses the rdRecordByOrder totals, which count only relation rows
            // whose quantity has the same sign as the delivery quantity, since the product must be
            // above 0. A detail row with no matching derived row yields null.
            sqlContext.SpecialFields["saleOutCost"] = @"(case 
                       --先出库后销货，(按销货单数量/出库单数量) * (出库单成本金额 + 出库调整金额)
                       when SaleDelivery.idsourcevouchertype = 'bb007f33-c0f0-4a19-8588-1e0e314d1f56' or SaleDelivery.idsourcevouchertype = 'EB475F0D-3379-4568-BB37-77877E830594'
                           then (SaleDeliveryDetailDTO.baseQuantity / SaleDispatchStatus.rdBaseQuantity) * (SaleDispatchStatus.rdCostAmount + SaleDispatchStatus.rdAdjustAmount)
                       --先销货后出库，取(出库单成本金额 + 出库调整金额)
                       else rdRecordByOrder.costAmount + rdRecordByOrder.adjustAmount
                   end)";
            // The column map built by GetDataAuthFieldMapping is stored on the context, so each
            // data-authorization view resolves to the delivery columns listed there.
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();


            return sqlContext;
        }

        /// <summary>
        /// Each key is a table alias used in field names. Its mapping gives the table or subquery,
        /// the join keyword, the alias the join condition depends on, the condition itself and a
        /// flag. Which entries actually reach the SQL is decided by the template, not here.
        /// </summary>
        protected override Dictionary<string, Dictionary<string, string>> GetLeftJoinDictionary()
        {
            Dictionary<string, Dictionary<string, string>> LeftJoinDictionary = new Dictionary<string, Dictionary<string, string>>();

            // The detail table is the root entry. It uses " from" with no parent alias and no
            // condition, and it is the only entry whose flag is "true".
            LeftJoinDictionary["SaleDeliveryDetailDTO"] = ReportSqlBuilder.GetLeftTableMapping("Sa_SaleDelivery_b", " from", "", "", "true");

            // The header is inner joined, so a detail row without a header drops out. The
            // {CustomerRelativities} placeholder in this condition is always replaced in
            // GetReportSql.
            LeftJoinDictionary["SaleDelivery"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleDelivery ", " Inner join ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id {CustomerRelativities}", "false");
            LeftJoinDictionary["SaleDelivery_BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType ", " left join ", "SaleDelivery", "SaleDelivery.idbusinesstype=SaleDelivery_BusinessType.id", "false");
            // eap_EnumItem is reused under a separate alias for each enum column on the header.
            // The distinct aliases let several of these joins appear in one query without
            // clashing.
            LeftJoinDictionary["SaleDelivery_InvoiceType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleDelivery", "SaleDelivery_InvoiceType.id=SaleDelivery.invoiceType", "false");
            LeftJoinDictionary["SaleDelivery_ReciveType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleDelivery", "SaleDelivery_ReciveType.id=SaleDelivery.reciveType", "false");
            LeftJoinDictionary["SaleDelivery_DeliveryMode"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleDelivery", "SaleDelivery_DeliveryMode.id=SaleDelivery.deliveryMode", "false");
            LeftJoinDictionary["SaleDelivery_VoucherState"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleDelivery", "SaleDelivery_VoucherState.id=SaleDelivery.voucherState", "false");
            LeftJoinDictionary["SaleDelivery_IsSaleOut"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleDelivery", "SaleDelivery_IsSaleOut.id=SaleDelivery.isSaleOut", "false");
            LeftJoinDictionary["SaleDelivery_IsCancel"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleDelivery", "SaleDelivery_IsCancel.id=SaleDelivery.isCancel", "false");
            // Customer and marketing organ are inner joins, unlike most entries here. When the
            // template emits them, deliveries lacking either match are removed from the report.
            LeftJoinDictionary["SaleDelivery_Customer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", " Inner join ", "SaleDelivery", "SaleDelivery.idcustomer=SaleDelivery_Customer.id", "false");
            LeftJoinDictionary["SaleDelivery_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan ", " Inner join ", "SaleDelivery", "SaleDelivery.IdmarketingOrgan=SaleDelivery_MarketingOrgan.id", "false");
            // These entries chain off SaleDelivery_Customer rather than SaleDelivery, so each
            // depends on the customer alias being joined.
            LeftJoinDictionary["SaleDelivery_Customer_SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "SaleDelivery_Customer", "SaleDelivery_Customer.idSaleMan=SaleDelivery_Customer_SaleMan.id", "false");
            LeftJoinDictionary["SaleDelivery_Customer_SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "SaleDelivery_Customer", "SaleDelivery_Customer.idSaleDepartment=SaleDelivery_Customer_SaleDepartment.id", "false");
            LeftJoinDictionary["SaleDelivery_Customer_PartnerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "SaleDelivery_Customer", "SaleDelivery_Customer.idpartnerclass=SaleDelivery_Customer_PartnerClass.id", "false");
            LeftJoinDictionary["SaleDelivery_Customer_District"] = ReportSqlBuilder.GetLeftTableMapping("AA_District ", " left join ", "SaleDelivery_Customer", "SaleDelivery_Customer.iddistrict=SaleDelivery_Customer_District.id", "false");
            LeftJoinDictionary["SaleDelivery_Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "SaleDelivery", "SaleDelivery.iddepartment=SaleDelivery_Department.id", "false");
            LeftJoinDictionary["SaleDelivery_Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "SaleDelivery", "SaleDelivery.idclerk=SaleDelivery_Clerk.id", "false");
            LeftJoinDictionary["SaleDelivery_Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency ", " left join ", "SaleDelivery", "SaleDelivery.idcurrency=SaleDelivery_Currency.id", "false");
            LeftJoinDictionary["SaleDelivery_RdStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle ", " left join ", "SaleDelivery", "SaleDelivery.idrdstyle=SaleDelivery_RdStyle.id", "false");
            // Inventory is an inner join on the detail's idinventory. The filters in GetOptionSql
            // and GetReportSql refer to it by the alias Inventory.
            LeftJoinDictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", " Inner join ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idinventory=Inventory.id", "false");
            LeftJoinDictionary["Inventory_InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass ", " left join ", "Inventory", "Inventory.idinventoryclass=Inventory_InventoryClass.id", "false");
            LeftJoinDictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " left join ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idwarehouse=Warehouse.id", "false");
            LeftJoinDictionary["Unit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idunit=Unit.id", "false");
            LeftJoinDictionary["Unit2"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idunit2=Unit2.id", "false");
            LeftJoinDictionary["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType ", " left join ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idsourcevouchertype=SourceVoucherType.id", "false");
            // The settle-customer chain mirrors the customer chain: settle customer from the
            // header, then its class, sale department and salesman, each depending on
            // SettleCustomer.
            LeftJoinDictionary["SettleCustomer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", "left join", "SaleDelivery", "SaleDelivery.idsettleCustomer" + "=" + "SettleCustomer.id", "False");
            LeftJoinDictionary["SettleCustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", "left join", "SettleCustomer", "SettleCustomer.idpartnerclass=SettleCustomerClass.id", "False");
            LeftJoinDictionary["SettleSaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "SettleCustomer", "SettleCustomer.idsaledepartment=SettleSaleDepartment.id", "false");
            LeftJoinDictionary["SettleSaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "SettleCustomer", "SettleCustomer.idsaleman=SettleSaleMan.id", "false");
            // Project_ProjectClass depends on the Project alias and joins on Project.idClass.
            // Project itself comes from the detail's idproject.
            LeftJoinDictionary["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ",
                "Project", "Project.idClass="
                + "Project_ProjectClass" + ".id", "false");
            LeftJoinDictionary["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project ", " left join ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idproject" + "=" + "Project" + ".id", "false");
            // Brand is a subquery restricted to one idEnum value and joined on
            // Inventory.productInfo, so it depends on the Inventory alias.
            LeftJoinDictionary["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");
            //销售客户类型
            LeftJoinDictionary["CustomerType"] = ReportSqlBuilder.GetLeftTableMapping(@"eap_EnumItem ",
              " left join ", "SaleDelivery_Customer",
              "SaleDelivery_Customer" + "." + "CustomerType" +
              "=" + "CustomerType" + ".id", "false");
            //单据来源
            LeftJoinDictionary["DataSource"] = ReportSqlBuilder.GetLeftTableMapping(@"eap_EnumItem ",
              " left join ", "SaleDelivery",
              "SaleDelivery" + "." + "DataSource" +
              "=" + "DataSource" + ".id", "false");
            // Both branches register SaleDelivery_RD with the same alias, id column and join
            // condition, so fields using SaleDelivery_RD.costAmount or adjustAmount work either
            // way. The workflow branch reads the amounts stored on the detail rows. The other
            // branch sums them from linked outbound rows: cost is baseQuantity × basePrice, and
            // adjust is baseQuantity / Quantity × dispatchAdjust, giving 0 when Quantity is 0. For
            // example, 6 / 3 × 5 gives 10.
            bool isWorkFlow = SASqlHelper.IsSAWorkFlow();
            if (isWorkFlow)
            {
                //根据单据中每行的数量修改出库金额与调整金额(新)
                LeftJoinDictionary["SaleDelivery_RD"] = ReportSqlBuilder.GetLeftTableMapping(@"
            	            (select 
                                id,
            		            costAmount,
                                adjustAmount
            	            from Sa_SaleDelivery_b)",
                    "left join", "SaleDeliveryDetailDTO", "SaleDelivery_RD.id=SaleDeliveryDetailDTO.id", "false");
            }
            else
            {
                //根据单据中每行的数量修改出库金额与调整金额(旧)
                LeftJoinDictionary["SaleDelivery_RD"] = ReportSqlBuilder.GetLeftTableMapping(@"
            	            (select  
                                 sum(ST_RDRecord_b.baseQuantity * ST_RDRecord_b.basePrice) as costAmount,
                                 sum(case ST_RDRecord_b.Quantity
                                      when 0 then
                                        0
                                      else
                                        (ST_RDRecord_b.baseQuantity /ST_RDRecord_b.Quantity * isnull(ST_RDRecord_b.dispatchAdjust,0))
            						  end
                                ) as adjustAmount,
                                SA_SaleDelivery_b.id as id 
                            from SA_SaleDelivery_b,ST_RDRecordSourceRelation,ST_RDRecord_b where ST_RDRecord_b.id=ST_RDRecordSourceRelation.idRDRecordDetailDTO and ST_RDRecordSourceRelation.sourceVoucherDetailId=SA_SaleDelivery_b.id group by SA_SaleDelivery_b.id)",
                    "left join", "SaleDeliveryDetailDTO", "SaleDelivery_RD.id=SaleDeliveryDetailDTO.id", "false");
            }
            // The dictionary is built fresh on every call, so callers never share or mutate a
            // common instance.
            return LeftJoinDictionary;
        }



        /// <summary>
        /// 构造数据权限视角字段映射关系
        /// </summary>
        /// <returns></returns>
        public static Dictionary<String, String> GetDataAuthFieldMapping()
        {
            // Keys name the data-authorization views and values name the columns they restrict.
            // PartnerDTO maps to two comma-separated columns, so both customer and settle customer
            // are checked. A new dictionary is created on each call.
            Dictionary<String, String> DataAuthFieldMapping = new Dictionary<string, string>();
            DataAuthFieldMapping["DepartmentDTO"] = "SaleDelivery.iddepartment";
            DataAuthFieldMapping["InventoryDTO"] = "SaleDeliveryDetailDTO.idinventory";
            DataAuthFieldMapping["PersonDTO"] = "SaleDelivery.idclerk";
            DataAuthFieldMapping["UserDTO"] = "SaleDelivery.makerId";
            DataAuthFieldMapping["PartnerDTO"] = "SaleDelivery.idcustomer,SaleDelivery.idsettleCustomer";
            DataAuthFieldMapping["ProjectDTO"] = "SaleDeliveryDetailDTO.idproject";
            DataAuthFieldMapping["WarehouseDTO"] = "SaleDeliveryDetailDTO.idwarehouse";
            return DataAuthFieldMapping;
        }

        /// <summary>
        /// 获得处理选项sql
        /// </summary>
        /// <returns></returns>
        private string GetOptionSql()
        {
            // The IsSaleOut item assigns sql and the IsCancel item appends to it, so both filters
            // can be combined. When neither item is present the method returns "".
            string sql = string.Empty;

            if (sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_IsSaleOut.id"] != null)
            {
                string curIsOut = sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_IsSaleOut.id"].BeginValue.ToString();
                if (curIsOut.ToUpper().Contains("46A912CB-2AF5-41E3-8508-04260AC6E773"))
                {
                    // The remaining quantity is |quantity| − |saleOutQuantity| +
                    // counteractQuntity, with nulls treated as 0. For example, 10 − 7 + 0 = 3,
                    // which is above 0, so such a row matches only the second branch. The first
                    // branch also includes counteract deliveries and labor-cost inventory, and the
                    // second excludes both. Contains on the upper-cased value lets the GUID match
                    // inside a longer value.
                    sql = " and ((abs(isnull(SaleDeliveryDetailDTO.quantity,0)) - abs(isnull(SaleDeliveryDetailDTO.saleOutQuantity,0)) + isnull(SaleDeliveryDetailDTO.counteractQuntity,0))<=0 or SaleDelivery.isCounteractDelivery = 1 or Inventory.IsLaborCost=1) ";
                }
                else if (curIsOut.ToUpper().Contains("34B60E63-7949-4209-B6D8-A2CADF00CFD7"))
                {
                    sql = " and (abs(isnull(SaleDeliveryDetailDTO.quantity,0)) - abs(isnull(SaleDeliveryDetailDTO.saleOutQuantity,0)) + isnull(SaleDeliveryDetailDTO.counteractQuntity,0)>0) and SaleDelivery.isCounteractDelivery = 0  and  Inventory.IsLaborCost=0";
                }
            }

            // 销货退款状态
            if (sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_IsCancel.id"] != null)
            {
                string iscancel = sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_IsCancel.id"].BeginValue.ToString();
                // 已退款
                if (iscancel.ToLower().Contains("b482af0b-60ac-4b52-82b5-5cca7f9717d5"))
                {
                    // The balance is |origTaxAmount| − |origSettleAmount|. For example, 100 − 100
                    // = 0, which falls in the ≤ 0 branch. The value is lower-cased, so these
                    // lower-case GUIDs match whatever the input's case.
                    sql += " and (abs(isnull(SaleDeliveryDetailDTO.origTaxAmount,0)) - abs(isnull(SaleDeliveryDetailDTO.origSettleAmount,0))<=0) ";
                }
                // 未退款
                else if (iscancel.ToLower().Contains("03f167c8-4494-44ea-b6eb-ecb2539a85a0"))
                {
                    sql += " and (abs(isnull(SaleDeliveryDetailDTO.origTaxAmount,0)) - abs(isnull(SaleDeliveryDetailDTO.origSettleAmount,0))>0) ";
                }
            }

            // The caller appends this text to the where clause only when it is non-empty, and each
            // piece already begins with " and ".
            return sql;
        }

    }
}
