/*
 * Builds a stock receive-and-dispatch trace report in several SQL passes. GetReportSql reads the
 * search plan and calls GetTemporaryTable to materialise a working table of inbound rows, each
 * matched to its outbound relation rows. It then runs a grouped select over that table into a
 * second table, totals the receive quantity, and copies the rows with a running rowIndex into the
 * report table sqlContext.DbTempTableName, returning only a placeholder query.
 * InitReportSqlContext builds the sqlContext that GetReportSql reads: it points the join mapping
 * at the same working-table name and registers special column expressions and hidden columns. The
 * ReceiveQuantity field carries the total from GetReportSql to HandleReportQueryResult, so both
 * must run on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.EAP.DataStruct.Entity;
using Ufida.T.BAP.Base.Report.FieldDescriptors.ReferenceDescriptors;
using Ufida.T.BAP.Base.Report.DataAuthFilterStrategy;
using Ufida.T.Core.Collections;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Privilege.DTO;
using System.Linq;
using Ufida.T.SM.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// 收发存跟踪表
    /// </summary>
    public class RDSTraceRpt : SumReportTemplateBase
    {
        #region 对于未选差异化字段的处理(和数据库无关的)(没抽象出来，类似的处理用户得自已去写代码实现)
        //这个方法得自已去实现(可以参考现有的模板如何实现)
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            #region 具体处理

            #region 得到用户输入的搜索条件

            // Each indexer lookup returns null when the search plan has no such condition, and an
            // empty BeginValue or EndValue means that bound was left blank; both cases leave the
            // local at its default.
            SearchPlanItemCollection searchPlanItems = sqlContext.SearchPlanInfo.SearchPlanItems;
            #region 得到审核日期
            // MinValue and MaxValue act as "no bound": the date filters near the end of the method
            // are added only when a real date replaced them.
            DateTime beginDate = DateTime.MinValue;
            DateTime endDate = DateTime.MaxValue;
            if (searchPlanItems["RRecord.VoucherDate"] != null)
            {
                if (searchPlanItems["RRecord.VoucherDate"].BeginValue != "")
                {
                    // Convert.ToDateTime throws FormatException on text it cannot parse, so an
                    // unreadable date stops the whole report.
                    beginDate = Convert.ToDateTime(searchPlanItems["RRecord.VoucherDate"].BeginValue);
                }
                if (searchPlanItems["RRecord.VoucherDate"].EndValue != "")
                {
                    endDate = Convert.ToDateTime(searchPlanItems["RRecord.VoucherDate"].EndValue);
                }
            }
            #endregion

            #region 得到仓库ID
            // The warehouse and inventory code are not added to the main where clause; they go to
            // GetTemporaryTable, which filters the working table before anything else reads it.
            string warehouseID = "";
            if (searchPlanItems["Warehouse.ID"] != null && searchPlanItems["Warehouse.ID"].BeginValue != "")
            {
                warehouseID = searchPlanItems["Warehouse.ID"].BeginValue;
            }
            #endregion

            #region 得到单据类型
            string voucherTypeID = "";
            if (searchPlanItems["VoucherType.ID"] != null && searchPlanItems["VoucherType.ID"].BeginValue != "")
            {
                // QuoteIdList turns a comma list into quoted SQL literals, so the text can go
                // straight into an IN (...) list.
                voucherTypeID = QuoteIdList(searchPlanItems["VoucherType.ID"].BeginValue);
            }
            #endregion

            #region 得到存货编码
            string inventoryCode = "";
            if (searchPlanItems["Inventory.Code"] != null && searchPlanItems["Inventory.Code"].BeginValue != "")
            {
                inventoryCode = searchPlanItems["Inventory.Code"].BeginValue;
            }
            #endregion

            #region 得到单据编码
            string code = "";
            string code2 = "";
            if (searchPlanItems["RRecord.Code"] != null)
            {
                if (searchPlanItems["RRecord.Code"].BeginValue != "")
                {
                    code = searchPlanItems["RRecord.Code"].BeginValue;
                    // Doubling single quotes keeps the code inside the '...' literal built later,
                    // for example O'1 becomes O''1.
                    code = code.Replace("'", "''");//单引号处理
                }
                if (searchPlanItems["RRecord.Code"].EndValue != "")
                {
                    code2 = searchPlanItems["RRecord.Code"].EndValue;
                    code2 = code2.Replace("'", "''");//单引号处理
                }
            }
            #endregion

            #region 上游单据类型
            string sourceVoucherTypeID = "";
            if (searchPlanItems["SourceVoucherType.ID"] != null && searchPlanItems["SourceVoucherType.ID"].BeginValue != "")
            {
                // The source voucher type is kept unquoted here; it is quoted and expanded only
                // when the source-type filter is built.
                sourceVoucherTypeID = searchPlanItems["SourceVoucherType.ID"].BeginValue;
            }
            #endregion

            #region 上游单据编码
            string sourceVoucherCode = "";
            if (searchPlanItems["RRecord_b.SourceVoucherCode"] != null && searchPlanItems["RRecord_b.SourceVoucherCode"].BeginValue != "")
            {
                sourceVoucherCode = searchPlanItems["RRecord_b.SourceVoucherCode"].BeginValue;
                sourceVoucherCode = sourceVoucherCode.Replace("'", "''");//单引号处理
            }
            #endregion

            // This must be appended to sqlResult.WhereSql before whereSB copies WhereSql, or the
            // marketing-organisation condition would be lost.
            string whereAdd = STSqlHelper.GetChildMarketingOrganSql("RRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);
            sqlResult.WhereSql += whereAdd;

            #endregion
            //拼对于未选差异化字段的处理
            StringBuilder sb = new StringBuilder(" ");
            // DisplayIndex, AccountDate, OrderNo, outOrderNo and DiD come from the working table
            // built by GetTemporaryTable, and Rcreatedtime is later used as a sort key.
            sb.Append(" select DisplayIndex,AccountDate, OrderNo,outOrderNo, DiD, 1 AS eap_detailuniqueid, rrecord.createdtime  Rcreatedtime ");
            // For a merged-flow receipt whose source is a transfer voucher, the source voucher
            // type's name is shown instead of the receipt's own type; min() is needed because the
            // query is grouped.
            sb.Append("  ,min(case when RRecord.isMergedFlow=1 and SourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' then SourceVoucherType.Name else  VoucherType.Name end ) as RVoucherType");
            sb.Append(" , RDSTrace.voucherdate AS RRecordvoucherdate , RDSTrace.vouchercodeflowunite as RRecordCode ,DRecord.voucherdate AS DRecordvoucherdate ");
            // IDRRecord picks the source voucher ID for merged-flow or transfer-sourced receipts.
            // When no receipt header joined and the effective type is period-start stock, it falls
            // back to inVoucherID from the working table; otherwise it takes RRecord.ID.
            sb.Append(" ,(case when RRecord.isMergedFlow=1 or SourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' then RRecord_b.SourceVoucherID else ");
            sb.Append(" case when RRecord.ID  is null and (case when RRecord.isMergedFlow=1 and SourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' then SourceVoucherType.Code else VoucherType.Code end) = '" + BusinessVoucherTypeEnum.ST.PeriodStartOfStock + "' then ");
            sb.Append(" inVoucherID else RRecord.ID end end) as  IDRRecord ");
            // The effective type code and ID use the same merged-flow-and-transfer test as
            // RVoucherType, so name, code and ID always describe the same voucher type.
            sb.Append(" ,case when RRecord.isMergedFlow=1 and SourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' then SourceVoucherType.Code else  VoucherType.Code  end  as RVoucherTypeCode ");
            sb.Append(" , case when RRecord.isMergedFlow=1 and SourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' then RRecord.idSourceVoucherType else vouchertype.id end as IDRVoucherType ");
            // The dispatch side mirrors the receipt side but has no period-start fallback, so an
            // unmatched dispatch row yields the DRecord.ID value as joined.
            sb.Append(" ,(case when DRecord.isMergedFlow=1 or DSourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' then DRecord_b.SourceVoucherID else DRecord.ID end) as IDDRecord");
            sb.Append(" ,case when DRecord.isMergedFlow=1 and DSourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' then DSourceVoucherType.Code else  DVoucherType.Code  end  as DVoucherTypeCode ");
            sb.Append(" ,case when DRecord.isMergedFlow=1 and DSourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' then DRecord.idSourceVoucherType else Dvouchertype.id end as IDVoucherType ");
            // IDRRecordDetail follows the same rule at detail level, falling back to
            // inVoucherDetailID for period-start stock rows that have no receipt detail.
            sb.Append(" ,(case when RRecord_b.ID  is null and (case when RRecord.isMergedFlow=1 and SourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' then SourceVoucherType.Code else VoucherType.Code end) = '" + BusinessVoucherTypeEnum.ST.PeriodStartOfStock + "' then inVoucherDetailID else RRecord_b.ID end) as IDRRecordDetail ");
            // A direction flag of 1 keeps the base quantity's sign and any other flag negates it;
            // for example BaseQuantity 5 with flag 0 gives -5, and a null BaseQuantity falls back
            // to inquantity. The same expression is registered as the ReceiveQuantity special
            // field.
            sb.Append(",max( (case when RRecord_b.basequantity is null then RDSTrace.inquantity else ((case RRecord.rddirectionflag when 1 then 1 else -1 end) * RRecord_b.BaseQuantity) end) ) as ReceiveQuantity ");
            sb.Append(" , DiD as IDDRecordDetail ");
            // The framework's select columns come last, after the fixed report columns.
            sb.Append(" , " + sqlResult.SelectSql);
            string[] tableNames = { "RRecord", "RRecord_b", "SourceVoucherType", "XVoucherType", "VoucherType", "DRecord", "DRecord_b", "DSourceVoucherType", "DVoucherType", "Inventory", "ReceiveStyle", "Department", "Vendor" };
            foreach (string name in tableNames)
            {
                if (sqlResult.JoinSql.ToLower().Contains(name))
                {
                    sqlResult.JoinSql += " " + sqlContext.FieldsAndLeftTablesMappingInfo[name]["RelationShip"];
                    sqlResult.JoinSql += " " + sqlContext.FieldsAndLeftTablesMappingInfo[name]["RealTable"];
                    sqlResult.JoinSql += " as " + name;
                    sqlResult.JoinSql += " on " + sqlContext.FieldsAndLeftTablesMappingInfo[name]["RelationCondition"] + " ";
                }
            }
            // The check looks for " RRecord " with surrounding spaces and is case-sensitive; when
            // absent, the receipt header is left-joined on the working table's inVoucherID.
            if (!sqlResult.JoinSql.Contains(" RRecord "))
            {
                sqlResult.JoinSql += "left join  ST_RDRecord   as RRecord on RDSTrace.inVoucherID=RRecord.id";
            }
            //暂存工程档案项目――杂项、生产入库、盘盈盘亏、报损报溢、材料出库、杂项出库、生产领料单、销售出库单都需要关联工程档案项目的auto_id和name
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Project"))
            {
                sqlResult.JoinSql += " Left  JOIN  AA_Project as Project on RRecord_b.IDProject = Project.id ";
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Project_ProjectClass"))
            {
                sqlResult.JoinSql += " Left  JOIN  AA_ProjectClass as Project_ProjectClass on Project.idclass=Project_ProjectClass.id ";
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Inventory"))
            {
                // This is an inner join, so trace rows whose inventory has no AA_Inventory row
                // drop out of the report.
                sqlResult.JoinSql += " inner join  AA_Inventory  as Inventory on RDSTrace.idinventory=Inventory.id  ";
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Brand"))
            {
                // Brand is restricted to the items of one enumeration, identified by a fixed ID.
                sqlResult.JoinSql += " left join  (select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37' )    as Brand on Brand.ID=Inventory.productInfo  ";
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Vendor"))
            {
                // Vendor excludes partners of one partner type, identified by a fixed ID.
                sqlResult.JoinSql += " left join  (select * from AA_Partner where PartnerType<>'0C90A0C3-960D-493A-869D-72D97189E4FC' )   as Vendor on RRecord.idpartner=Vendor.id  ";
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("RClerk"))
            {
                sqlResult.JoinSql += " left join  AA_Person   as RClerk on RRecord.IDClerk=RClerk.id ";
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Department"))
            {
                sqlResult.JoinSql += " left join  AA_Department as Department on RRecord.iddepartment=Department.id  ";
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("SourceVoucherType"))
            {
                // SourceVoucherType joins through the merged-flow source type column, not the
                // plain source type, which is what the merged-flow CASE expressions above expect.
                sqlResult.JoinSql += " left join  SM_VoucherType as SourceVoucherType on RRecord_b.idsourceVoucherTypeByMergedFlow=SourceVouchertype.ID ";
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("VoucherType"))
            {
                // VoucherType's join text (relationship, real table and condition) comes from the
                // mapping set in InitReportSqlContext, not a literal.
                sqlResult.JoinSql += " " + sqlContext.FieldsAndLeftTablesMappingInfo["VoucherType"]["RelationShip"];
                sqlResult.JoinSql += " " + sqlContext.FieldsAndLeftTablesMappingInfo["VoucherType"]["RealTable"];
                sqlResult.JoinSql += " as VoucherType";
                sqlResult.JoinSql += " on " + sqlContext.FieldsAndLeftTablesMappingInfo["VoucherType"]["RelationCondition"] + " ";
            }
            DateTime currentDate = Convert.ToDateTime(ReportDateHelper.GetSysBeginDate());

            // XVoucherType is always joined on the receipt's own voucher type; the
            // CumulativeSettlementQuantity and Cumulativesettlementamount special fields refer to
            // it.
            sb.Append(sqlResult.JoinSql);
            sb.Append("left join SM_VoucherType as XVoucherType on (RRecord.idVoucherType=XVoucherType.id)");
            // The where clause starts from the framework's WhereSql, which already includes the
            // marketing-organisation condition.
            StringBuilder whereSB = new StringBuilder();
            whereSB.Append(sqlResult.WhereSql);
            if (voucherTypeID != "")
            {

                // When the chosen list contains one of these IDs, a paired ID is appended so both
                // are matched; the case-insensitive search lets a lowercase GUID still match.
                if (voucherTypeID.IndexOf("5399D7A6-8B61-459A-AC53-5C208D1BC871", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    voucherTypeID += ", '8813103D-65D9-4B58-8888-DBD028D4005F'";
                }
                if (voucherTypeID.IndexOf("5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    voucherTypeID += ", '201720E7-82F9-4C1F-AEA9-0892A121EACD'";
                }
                if (voucherTypeID.IndexOf("9A2C7C5A-A428-4669-AA40-0AA07758241B", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    voucherTypeID += ", '0CD1BD25-C2E3-4015-8044-6891F33A75CD'";
                }
                if (voucherTypeID.IndexOf("BB007F33-C0F0-4A19-8588-1E0E314D1F56", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    voucherTypeID += ", 'EB475F0D-3379-4568-BB37-77877E830594'";
                }
                // A row passes when its own voucher type is in the list, or when it is a
                // merged-flow receipt whose source type is in the list and is a transfer, purchase
                // arrival or sale delivery.
                whereSB.Append(" And (VoucherType.ID in (");
                whereSB.Append(voucherTypeID);
                whereSB.Append(") or (SourceVoucherType.id in (");
                whereSB.Append(voucherTypeID);
                whereSB.Append(") and SourceVoucherType.code in ( '");
                whereSB.Append(BusinessVoucherTypeEnum.ST.TransVoucher);
                whereSB.Append("', '");
                whereSB.Append(BusinessVoucherTypeEnum.PU.PurchaseArrival);
                whereSB.Append("', '");
                whereSB.Append(BusinessVoucherTypeEnum.SA.SaleDelivery);
                whereSB.Append("') and RRecord.ismergedflow = '1' )) ");
            }
            // Non-merged receipts compare VoucherCode and merged ones compare
            // vouchercodeflowunite, and isnull counts a null flag as not merged. With codes A and
            // C, both ends are included and compared as strings.
            if (code != "" && code2 != "")
            {
                whereSB.Append(" and (isnull(RRecord.ismergedflow, '0') = '0' AND RDSTrace.VoucherCode>='" + code + "' AND RDSTrace.VoucherCode<='" + code2 + "' ");
                whereSB.Append(" or RRecord.ismergedflow = '1' AND RDSTrace.vouchercodeflowunite>='" + code + "' AND RDSTrace.vouchercodeflowunite<='" + code2 + "') ");
            }
            else if (code != "" && code2 == "")
            {
                // With only a start code, the range is open at the top.
                whereSB.Append(" and (isnull(RRecord.ismergedflow, '0') = '0' AND RDSTrace.VoucherCode>='" + code + "'");
                whereSB.Append(" or RRecord.ismergedflow = '1' AND RDSTrace.vouchercodeflowunite>='" + code + "') ");
            }
            else if (code == "" && code2 != "")
            {
                // With only an end code, the range is open at the bottom.
                whereSB.Append(" and (isnull(RRecord.ismergedflow, '0') = '0'  AND RDSTrace.VoucherCode<='" + code2 + "' ");
                whereSB.Append(" or RRecord.ismergedflow = '1'  AND RDSTrace.vouchercodeflowunite<='" + code2 + "') ");
            }
            if (sourceVoucherTypeID != "")
            {
                // The single source type ID is quoted here; only the first two of the four ID
                // pairs used for the voucher-type filter are expanded for source types.
                sourceVoucherTypeID = "'" + (sourceVoucherTypeID ?? "").Replace("'", "''") + "'";
                if (sourceVoucherTypeID.IndexOf("5399D7A6-8B61-459A-AC53-5C208D1BC871", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    sourceVoucherTypeID += ", '8813103D-65D9-4B58-8888-DBD028D4005F'";
                }
                if (sourceVoucherTypeID.IndexOf("5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16", StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    sourceVoucherTypeID += ", '201720E7-82F9-4C1F-AEA9-0892A121EACD'";
                }
                //合并制单时上游单据类型取消，目前过滤条件通过SourceVoucherType+SourceCode过滤
                whereSB.Append(" and exists (select id from SM_VoucherType   SourceVoucherType where RRecord_b.idsourceVoucherTypeByMergedFlow=SourceVouchertype.ID  \r\n                               and not (SourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' or (RRecord.isMergedFlow=1 and RRecord_b.sourcevouchercodebymergedflow = RRecord_b.sourcevouchercode)) \r\n                               and SourceVoucherType.ID in (" + sourceVoucherTypeID + ")) ");
            }
            if (sourceVoucherCode != "")
            {
                // The subquery re-aliases RRecord_b on the trace row's detail ID but still reads
                // RRecord from the outer query. Merged-flow rows match on the merged source code
                // only when it differs from the plain source code.
                whereSB.Append(" and exists (select id from ST_RDRecord_b   RRecord_b where RDSTrace.inVoucherDetailID=RRecord_b.id ");
                whereSB.Append(" and (isnull(RRecord.ismergedflow, '0') = '0' AND RRecord_b.SourceVoucherCode='" + sourceVoucherCode + "' ");
                whereSB.Append(" or  RRecord.ismergedflow = '1' AND RRecord_b.SourceVoucherCodeByMergedFlow ='" + sourceVoucherCode + "' and RRecord_b.SourceVoucherCodeByMergedFlow <> RRecord_b.SourceVoucherCode )) ");
            }
            //框架创建列条件BeginValue为DateTime.MinValue,所以此处if条件不用==null
            //条码处理 已经在框架里构造查询条件了
            if (beginDate > DateTime.MinValue)
            {
                // ReportDateHelper formats the bound, and the result is written as a quoted
                // literal compared with the working table's voucher date.
                whereSB.Append(" and  RDSTRACE.Voucherdate>='");
                whereSB.Append(ReportDateHelper.GetBeginDate(beginDate));
                whereSB.Append("' ");
            }
            if (endDate < DateTime.MaxValue)
            {
                whereSB.Append(" and RDSTRACE.Voucherdate<= '");
                whereSB.Append(ReportDateHelper.GetEndDate(endDate));
                whereSB.Append("' ");
            }
            // The order is fixed: where conditions, then the framework's data-authority SQL, then
            // group by.
            sb.Append(whereSB);
            sb.Append(sqlResult.DataAuthSql);
            // Every non-aggregated column in the select must appear here. The checks below add the
            // optional columns that SelectSql may bring in; for example, a SelectSql containing
            // "Vendor.Name" appends ",Vendor.name".
            sb.Append(" group by RDSTrace.DisplayIndex,RDSTrace.AccountDate,RDSTrace.OrderNo,outOrderNo,RDSTrace.DiD,RRecord.createdtime,RDSTrace.VoucherDate,RDSTrace.vouchercodeflowunite,DRecord.voucherdate,RRecord_b.sourceVoucherId,RRecord.isMergedFlow,SourceVoucherType.code,RDSTrace.inVoucherID,RRecord.id,VoucherType.code,RRecord.idsourcevouchertype,VoucherType.ID,DRecord_b.sourceVoucherId,DRecord.isMergedFlow,DSourceVoucherType.code,DRecord.id,DVoucherType.code,DRecord.idsourcevouchertype,DVoucherType.ID,RDSTrace.inVoucherDetailID,RRecord_b.id,BusinessType.id,RDSTrace.ReceiveAmount,SourceVoucherType.name,VoucherType.name, RRecord_b.idProject");
            #region group by 后当selectsql包含以下字段时，别忘了把以下字段拼在groupsql后面
            if (sqlResult.SelectSql.Contains("Brand.Name"))
            {
                sb.Append(",Brand.Name");
            }
            if (sqlResult.SelectSql.Contains("Project_ProjectClass.id"))
            {
                sb.Append(",Project_ProjectClass.id");
            }
            if (sqlResult.SelectSql.Contains("Project_ProjectClass.name"))
            {
                sb.Append(",Project_ProjectClass.name");
            }
            //暂存工程档案项目
            if (sqlResult.SelectSql.Contains("Project.Name"))
            {
                sb.Append(",Project.Name");
            }
            if (sqlResult.SelectSql.Contains("RBusinessType"))
            {
                sb.Append(",BusinessType.Name");
            }
            if (sqlResult.SelectSql.Contains("VendorClass.Code"))
            {
                sb.Append(",VendorClass.Code");
            }
            if (sqlResult.SelectSql.Contains("VendorClass.Name"))
            {
                sb.Append(",VendorClass.Name");
            }
            if (sqlResult.SelectSql.Contains("Vendor.Code"))
            {
                sb.Append(",Vendor.Code");
            }
            if (sqlResult.SelectSql.Contains("Vendor.Name"))
            {
                sb.Append(",Vendor.name");
            }
            if (sqlResult.SelectSql.Contains("RMarketingOrganCode"))
            {
                sb.Append(",RRecord_MarketingOrgan.Code");
            }
            if (sqlResult.SelectSql.Contains("RMarketingOrganName"))
            {
                sb.Append(",RRecord_MarketingOrgan.Name");
            }
            if (sqlResult.SelectSql.Contains("RDepartmentCode"))
            {
                sb.Append(",Department.Code");
            }
            // "RDepartment" also matches "RDepartmentCode", so selecting only the department code
            // still adds Department.name; grouping by both columns of one department gives the
            // same groups.
            if (sqlResult.SelectSql.Contains("RDepartment"))
            {
                sb.Append(",Department.name");
            }
            if (sqlResult.SelectSql.Contains("RClerk.Code"))
            {
                sb.Append(",RClerk.Code");
            }
            if (sqlResult.SelectSql.Contains("RClerk.Name"))
            {
                sb.Append(",RClerk.Name");
            }
            if (sqlResult.SelectSql.Contains("RRecord_b.SaleOrderCode"))
            {
                sb.Append(",RRecord_b.SaleOrderCode");
            }
            if (sqlResult.SelectSql.Contains("RRecord.Memo"))
            {
                sb.Append(",RRecord.Memo");
            }
            if (sqlResult.SelectSql.Contains("DBusinessType.ID"))
            {
                sb.Append(",DBusinessType.ID");
            }
            //2012维护新的列作为分解单的条件
            if (sqlResult.SelectSql.Contains("Inventory.ID"))
            {
                sb.Append(",Inventory.ID");
            }
            if (sqlResult.SelectSql.Contains("Warehouse.ID"))
            {
                sb.Append(",Warehouse.ID");
            }
            // Free items 0 to 9, header user-defined texts 1 to 6 and detail user-defined text and
            // decimal fields 1 to 4 are each added only when selected.
            for (int i = 0; i <= 9; i++)
            {
                if (sqlResult.SelectSql.Contains("RDSTrace.FreeItem" + i.ToString()))
                {
                    sb.Append(",RDSTrace.FreeItem" + i.ToString());
                }
            }
            for (int i = 1; i <= 6; i++)
            {
                if (sqlResult.SelectSql.Contains("RRecord.pubuserdefnvc" + i.ToString()))
                {
                    sb.Append(",RRecord.pubuserdefnvc" + i.ToString());
                }
            }
            for (int i = 1; i < 5; i++)
            {
                if (sqlResult.SelectSql.Contains("RRecord_b.pubuserdefnvc" + i))
                {
                    sb.Append(",RRecord_b.pubuserdefnvc" + i);
                }
                if (sqlResult.SelectSql.Contains("RRecord_b.pubuserdefdecm" + i))
                {
                    sb.Append(",RRecord_b.pubuserdefdecm" + i);
                }
            }

            #endregion

            //拼临时表及完整SQL
            DBSession session = DBSessionFactory.getUserCtrlTranSession();
            // tableName holds the grouped result. tempDBName, with the extra "1", is the working
            // table, and its name must match the one passed to GetRDSTraceLeftJoin in
            // InitReportSqlContext.
            string tableName = "TEMP_0_ST_" + sqlContext.DbTempTableName;
            string tempDBName = "TEMP_0_ST_" + sqlContext.DbTempTableName + "1";
            //生成跟踪临时表
            this.GetTemporaryTable(warehouseID, inventoryCode, tempDBName);
            // Any leftover table with this name is truncated and dropped first, so select into can
            // create it again; a fresh session is taken from the factory before each statement.
            session.execute(" if exists (select name from sysobjects where id = object_id(N'" + tableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)begin truncate table " + tableName + ";drop table " + tableName + " end");
            session = DBSessionFactory.getUserCtrlTranSession();
            //清空现有报表FR临时表：SQL_TEMP_TableName
            session.execute(" if exists (select name from sysobjects where id = object_id(N'" + sqlContext.DbTempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)begin truncate table " + sqlContext.DbTempTableName + ";drop table " + sqlContext.DbTempTableName + " end");
            session = DBSessionFactory.getUserCtrlTranSession();
            //这里要拼出完整的带有个性化列的LeadSQL
            //在这个sql里  根据已进行的个性化设置完成选定字段的总数量  并应用到FR
            session.execute(" select * into " + tableName + " from (" + sb.ToString() + ") temptable ");
            session = DBSessionFactory.getUserCtrlTranSession();
            //处理数据    GroupOn为入库时间
            DataTable retQty = session.findDataTable("select SUM(ReceiveQuantity) ReceiveQuantity from (select MAX(ReceiveQuantity) ReceiveQuantity from " + tableName + " group by RRecordCode) g");
            // An empty table yields a null sum, which keeps the "0.00" default. The unboxing cast
            // expects a decimal, and "0.0000" formats 14 as "14.0000".
            if (retQty.Rows.Count > 0 && !(retQty.Rows[0].ItemArray[0] is System.DBNull))
            {
                ReceiveQuantity = ((decimal)retQty.Rows[0].ItemArray[0]).ToString("0.0000");
            }
            session = DBSessionFactory.getUserCtrlTranSession();
            // The identity rowIndex numbers rows 1, 2, 3 while copying them in the given order:
            // receipt date, creation time, code, then the dispatch-side keys.
            session.execute(" select rowIndex=Identity(int,1,1),* into " + sqlContext.DbTempTableName + " from " + tableName + " order by RRecordvoucherdate,Rcreatedtime,RRecordCode,DisplayIndex,OrderNo,DRecordvoucherdate,outOrderNo,DiD");
            // The report data now sits in DbTempTableName, so the returned text is only a
            // placeholder; CreateDataBaseTableByReportSql is empty, so no other table is built
            // from it.
            return "select 1";


            #endregion
        }
        #endregion

        /// <summary>
        /// 将逗号分隔的ID列表转换为带引号的SQL字符串列表
        /// </summary>
        private static string QuoteIdList(string ids)
        {
            // For example "a,'b',c'd" becomes "'a', 'b', 'c''d'": parts are trimmed, one
            // surrounding pair of quotes is removed, inner quotes are doubled, and each part is
            // re-quoted.
            StringBuilder list = new StringBuilder();
            foreach (string part in ids.Split(','))
            {
                string id = part.Trim();
                // The length check keeps a lone "'" from being treated as wrapped, which would
                // make Substring get a negative length.
                if (id.Length >= 2 && id.StartsWith("'") && id.EndsWith("'"))
                {
                    id = id.Substring(1, id.Length - 2);
                }
                if (list.Length > 0)
                {
                    list.Append(", ");
                }
                // A blank part between commas becomes '' in the output.
                list.Append("'").Append(id.Replace("'", "''")).Append("'");
            }
            return list.ToString();
        }

        #region 创建数据库表结构
        /// <summary>
        /// 创建数据库表结构
        /// </summary>
        /// <param name="reportSql"></param>
        protected override void CreateDataBaseTableByReportSql(string reportSql)
        {
        }
        #endregion

        #region 临时表
        /// <summary>
        /// 创建临时表
        /// </summary>
        /// <param name="WarehouseID">仓库ID</param>
        /// <param name="inventoryCode">存货编码</param>
        /// <param name="tempDBName">临时表名称</param>
        private void GetTemporaryTable(string WarehouseID, string inventoryCode, string tempDBName)
        {
            // whereSql starts with "where" for the first branch; whereSql1 starts with "and"
            // because the second branch already has its own where clause.
            string whereSql = "";
            string whereSql1 = "";
            if (WarehouseID.Length > 0)
            {
                whereSql = " where AssistantBook.idwarehouse = '" + WarehouseID.Replace("'", "''") + "'";
                whereSql1 = " and AssistantBook.idwarehouse = '" + WarehouseID.Replace("'", "''") + "'";
            }
            string whereSql2 = "";

            // The inventory filter compares codes, so it reaches the working table through the
            // AA_Inventory join in both branches.
            if (inventoryCode.Length > 0)
            {
                whereSql2 = " and Inventory.Code='" + inventoryCode.Replace("'", "''") + "'";
            }

            // The first branch (DisplayIndex A0) gives one row per relation row between an inbound
            // entry and an outbound detail; DiD joins the relation ID with OrderNo, and the
            // receive amount is the inbound price times the relation quantity, or zero when that
            // quantity is null or zero. The second branch (A1) gives one row per inbound entry
            // with quantity left; DiD is a new GUID and outOrderNo a fixed value. For in 10, out 4
            // and price 2.5, ReceiveQuantity is 6 and ReceiveAmount is 15, unless outquantity is
            // null, when the amount is in amount minus out amount. The abs test keeps only entries
            // whose remaining quantity is not near zero, and freeItem is spliced into both selects
            // so the UNION ALL columns line up.
            string sql = @"
                --处理完整出库入库关系的跟踪， 出库的日期用DRecord.VoucherDate 不要用 RDSTrace.VoucherDate
                SELECT AssistantBook.IDWarehouse,AssistantBook.idVouchertypeFlowUnite,AssistantBook.idinventory,AssistantBook.OrderNo,
                RDDetail.orderNo as outOrderNo,RDRelation.AccountDate,cast(RDRelation.ID as varchar(38))+cast(isnull(AssistantBook.OrderNo,'') as varchar(9)) DiD,'A0' DisplayIndex,AssistantBook.inVoucherID,AssistantBook.inVoucherDetailID,AssistantBook.vouchercodeflowunite, 
                AssistantBook.voucherdate,
                AssistantBook.inquantity,RDRelation.VoucherID OutVoucherID,RDRelation.VoucherDetailID OutVoucherDetailID
                , AssistantBook.batch, AssistantBook.expirydate
                " + freeItem + @", AssistantBook.iscarriedforwardin, RDRelation.idvouchertype as idOUTvouchertype, AssistantBook.VoucherCode as VoucherCode

                --结算
                ,(case when purchasesettledetailid is null then 0 else RDRelation.quantity end) AS CumulativeSettlementQuantity
                ,(case when purchasesettledetailid is null then 0 else RDRelation.Amount   end) AS Cumulativesettlementamount
                --入库
                ,RDRelation.quantity AS ReceiveQuantity,
                (case isnull(RDRelation.quantity,0) when 0 then 0 else AssistantBook.INprice end ) AS ReceivePrice,
                --INprice * RDRelation.quantity AS ReceiveAmount
                --AssistantBook.inAmount as ReceiveAmount 
                ((case isnull(RDRelation.quantity,0) when 0 then 0 else AssistantBook.INprice end )*isnull(RDRelation.quantity,0) ) as ReceiveAmount 
                --出库
                ,RDRelation.quantity AS DispatchQuantity
                --,(case isnull(RDRelation.quantity,0) when 0 then 0 else RDRelation.Amount/RDRelation.quantity end ) AS DispatchPrice
                ,Price AS DispatchPrice
                ,RDRelation.amount AS DispatchAmount
                 From ST_AssistantDataBook AS AssistantBook
                INNER JOIN ST_AssistantDataRelation AS RDRelation On AssistantBook.Id=RDRelation.AssistantDataBookId 
                inner join ST_SubsidiaryBook as RDDetail on RDRelation.subsidiaryBookID=RDDetail.id
                inner join AA_Inventory as Inventory on AssistantBook.IdInventory=Inventory.Id 
                --INNER JOIN st_rdrecord on   st_rdrecord.id=RDRelation.voucherid 
                " + whereSql + whereSql2 + @" Union All 
                --处理无出库或未全部出库的入库跟踪，入库的日期用RDSTrace.VoucherDate
                SELECT AssistantBook.IDWarehouse,idVouchertypeFlowUnite,idinventory, OrderNo,9999999999 as outOrderNo,AccountDate,cast(newid() as varchar(38)) DiD,'A1' DisplayIndex,AssistantBook.inVoucherID,AssistantBook.inVoucherDetailID,AssistantBook.vouchercodeflowunite, AssistantBook.Voucherdate, AssistantBook.inquantity,Null OutVoucherID,null AS OutVoucherDetailID
                , AssistantBook.batch, AssistantBook.expirydate
		        " + freeItem + @", AssistantBook.iscarriedforwardin, null as idOUTvouchertype, AssistantBook.VoucherCode as VoucherCode
                --结算
                ,(case when purchasesettledetailid is null then 0 else (isnull(AssistantBook.inquantity,0)-isnull(AssistantBook.outquantity,0)) end) AS CumulativeSettlementQuantity
                ,(case when purchasesettledetailid is null then 0 else (isnull(AssistantBook.inamount,0)-isnull(AssistantBook.outamount,0)) end) AS Cumulativesettlementamount
                --入库
                ,(isnull(AssistantBook.inquantity,0)-isnull(AssistantBook.outquantity,0)) AS ReceiveQuantity,AssistantBook.inprice AS ReceivePrice
                ,(case when AssistantBook.outquantity is null then isnull(AssistantBook.inamount,0)-isnull(AssistantBook.outamount,0) else (isnull(AssistantBook.inquantity,0)-isnull(AssistantBook.outquantity,0))*inprice end) AS ReceiveAmount
               --,isnull(AssistantBook.inamount,0)-isnull(AssistantBook.outamount,0)  AS ReceiveAmount
                --出库
                ,null AS DispatchQuantity,null AS DispatchPrice,null AS DispatchAmount
                From ST_AssistantDataBook AS AssistantBook 
                inner join AA_Inventory as Inventory on AssistantBook.IdInventory=Inventory.Id 
                where abs(isnull(AssistantBook.inquantity,0)-isnull(AssistantBook.outquantity,0))>0.00000001 " + whereSql1 + whereSql2;
            // As in GetReportSql, any earlier table with this name is dropped first, and each
            // statement uses a new session from the factory.
            DBSession session = DBSessionFactory.getUserCtrlTranSession();
            session.execute(" if exists (select name from sysobjects where id = object_id(N'" + tempDBName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)begin truncate table " + tempDBName + "; drop table " + tempDBName + " end");
            session = DBSessionFactory.getUserCtrlTranSession();
            session.execute("select * into " + tempDBName + " from (" + sql + ") temptable1 ");
        }
        #endregion
        #region 返回用户自定义的信任，同汇总时一用做特殊的处理
        /// <summary>
        /// This keeps the "0.00" default unless GetReportSql finds a non-null total, which it
        /// stores with four decimals.
        /// </summary>
        private string ReceiveQuantity = "0.00";
        #region 特需处理(数据库相关的)
        /// <summary>
        /// 返回和数据库相关的报表查询结果(可以根据这个结果对特殊向汇总进行特别处理)
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        protected override ReportQueryResult HandleReportQueryResult(ReportQueryResult result)
        {
            // A new UserDefinedInfo replaces whatever the result carried, so only the
            // ReceiveQuantity entry reaches the caller.
            result.UserDefinedInfo = new Ufida.T.BAP.Base.Report.UserDefinedInfo();
            result.UserDefinedInfo.Add("ReceiveQuantity", ReceiveQuantity);
            return result;
        }
        #endregion
        #endregion

        #region 自定义上下文,包括不显示的列等
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // GetReportSql reads the context built here: its search plan, join mapping, current
            // left tables and temp table name.
            sqlContext = new Ufida.T.BAP.BusinessApplication.Report.SumReportSqlContextBuilder(c).GenerateReportSqlContext();
            // The mapping is built for the working table "TEMP_0_ST_" + DbTempTableName + "1", the
            // same name GetReportSql gives GetTemporaryTable.
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSTraceLeftJoin("TEMP_0_ST_" + sqlContext.DbTempTableName + "1");
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();

            //处理特殊的字段
            sqlContext.SpecialFields.Add("ReceiveStyle", "min(case when RRecord_b.BaseQuantity>=CAST(0.00 as numeric(18,8)) then  ReceiveStyle.Name else null end) ");
            sqlContext.SpecialFields.Add("ReceiveStyleCode", "min(case when RRecord_b.BaseQuantity>=CAST(0.00 as numeric(18,8)) then  ReceiveStyle.Code else null end) ");

            // The source code, type name and type code are all blanked for transfer sources and
            // for merged rows whose merged source code equals their own, the same rule the
            // source-type filter uses.
            sqlContext.SpecialFields.Add("RSourceVoucherCode", "min(case when SourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' or (RRecord.isMergedFlow=1 and RRecord_b.sourcevouchercodebymergedflow = RRecord_b.sourcevouchercode)  then null else RRecord_b.sourceVoucherCode end)");
            sqlContext.SpecialFields.Add("RSourceVoucherType", "min(case when SourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' or (RRecord.isMergedFlow=1 and RRecord_b.sourcevouchercodebymergedflow = RRecord_b.sourcevouchercode)  then null else SourceVoucherType.Name end)");
            sqlContext.SpecialFields.Add("RSourceVoucherTypeCode", "min(case when SourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' or (RRecord.isMergedFlow=1 and RRecord_b.sourcevouchercodebymergedflow = RRecord_b.sourcevouchercode)  then null else SourceVoucherType.Code end)");
            // Only purchase receipts and estimated period-start receipts not sourced from a
            // transfer get a value here: received minus settled, so 10 received and 4 settled
            // gives 6. All others get null.
            sqlContext.SpecialFields.Add("NoCumulativeSettlementQuantity", "(case when (VoucherType.Code not in('" + BusinessVoucherTypeEnum.ST.PurchaseReceiveVoucher + "','" + BusinessVoucherTypeEnum.ST.PeriodStartReceiveVoucherEstimated + "')  or  SourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "')  then null else (isnull(RDSTrace.ReceiveQuantity,0)-isnull(RDSTrace.CumulativeSettlementQuantity,0)) end )");
            // A return of 1 shows the whole receive quantity as settled; every other value,
            // including -1 for a missing user and -2 for an unknown version, takes the else
            // branch.
            if (this.VersionContorlByVersionType() == 1)
            {
                //精简版显示全部结算
                sqlContext.SpecialFields.Add("CumulativeSettlementQuantity", "RDSTrace.ReceiveQuantity");
            }
            else
            {
                //处理多条入库的问题
                sqlContext.SpecialFields.Add("CumulativeSettlementQuantity", "(case when xVoucherType.Code in('" + BusinessVoucherTypeEnum.ST.PurchaseReceiveVoucher + "','" + BusinessVoucherTypeEnum.ST.PeriodStartReceiveVoucherEstimated + "') and (not SourceVoucherType.Code = '" + BusinessVoucherTypeEnum.ST.TransVoucher + "' or  SourceVoucherType.Code is null) then RDSTrace.CumulativeSettlementQuantity else RDSTrace.ReceiveQuantity end)");
            }
            // The amount follows the same idea by the receipt's own type only: non-purchase types
            // show the receive amount and purchase types the settled amount.
            sqlContext.SpecialFields.Add("Cumulativesettlementamount", "(case when xVoucherType.Code not in('" + BusinessVoucherTypeEnum.ST.PurchaseReceiveVoucher + "','" + BusinessVoucherTypeEnum.ST.PeriodStartReceiveVoucherEstimated + "') then RDSTrace.Receiveamount else RDSTrace.Cumulativesettlementamount end)");
            sqlContext.SpecialFields.Add("ReceiveQuantity", "(case when RRecord_b.basequantity is null then RDSTrace.inquantity else ((case RRecord.rddirectionflag when 1 then 1 else -1 end) * RRecord_b.BaseQuantity) end)");
            // A null BaseQuantity fails the comparison, so it yields -1.
            sqlContext.SpecialFields.Add("RDirectionFlag", "(case  when RRecord_b.BaseQuantity>=CAST(0.00 as numeric(18,8)) then 1 else -1 end)");

            //可选择信息
            sqlContext.SpecialFields.Add("DispatchStyle", "case when DRecord_b.BaseQuantity>=CAST(0.00 as numeric(18,8)) then  DispatchStyle.Name else null end ");
            sqlContext.SpecialFields.Add("DispatchStyleCode", "case when DRecord_b.BaseQuantity>=CAST(0.00 as numeric(18,8)) then  DispatchStyle.Code else null end ");
            //出到哪里去
            sqlContext.SpecialFields.Add("DSourceVoucherCode", "(case when DSourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' or (DRecord.isMergedFlow=1 and DRecord_b.sourcevouchercodebymergedflow = DRecord_b.sourcevouchercode) then null else DRecord_b.sourceVoucherCode end)");
            sqlContext.SpecialFields.Add("DSourceVoucherType", "(case when DSourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' or (DRecord.isMergedFlow=1 and DRecord_b.sourcevouchercodebymergedflow = DRecord_b.sourcevouchercode) then null else DSourceVoucherType.Name end)");
            sqlContext.SpecialFields.Add("DSourceVoucherTypeCode", "(case when DSourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' or (DRecord.isMergedFlow=1 and DRecord_b.sourcevouchercodebymergedflow = DRecord_b.sourcevouchercode)  then null else DSourceVoucherType.Code end)");
            // For merged-flow or transfer-sourced dispatches the source voucher code is shown,
            // which matches how IDDRecord picks the source voucher ID.
            sqlContext.SpecialFields.Add("DRecordCode", "(case when DRecord.isMergedFlow=1 or DSourceVoucherType.Code='" + BusinessVoucherTypeEnum.ST.TransVoucher + "' then DRecord_b.Sourcevouchercode else DRecord.Code end)");
            sqlContext.SpecialFields.Add("DVoucherType", "(case when DRecord.isMergedFlow=1 and DSourceVoucherType.Code = '" + BusinessVoucherTypeEnum.ST.TransVoucher + "' then DSourceVoucherType.Name else  DVoucherType.Name end)");
            //如果为入库则不显示
            sqlContext.SpecialFields.Add("DispatchQuantity", "(case DisplayIndex when 'A1' then null else DispatchQuantity end)");
            sqlContext.SpecialFields.Add("DispatchPrice", "(case DisplayIndex when 'A1' then null else DispatchPrice    end) ");
            sqlContext.SpecialFields.Add("DispatchAmount", "(case DisplayIndex when 'A1' then null else DispatchAmount   end)");
            // Several of these hidden columns, such as RRecordCode, RRecordVoucherDate,
            // IDRRecordDetail and ReceiveQuantity, come from the fixed select list and are used
            // for sorting, the total and detail IDs.
            sqlContext.NoShowFields.Add("DVoucherTypeCode");
            sqlContext.NoShowFields.Add("RVoucherType");
            sqlContext.NoShowFields.Add("RRecordCode");
            sqlContext.NoShowFields.Add("DRecordVoucherDate");
            sqlContext.NoShowFields.Add("RRecordVoucherDate");
            sqlContext.NoShowFields.Add("IDRRecordDetail");
            sqlContext.NoShowFields.Add("IDDRecordDetail");
            sqlContext.NoShowFields.Add("ReceiveQuantity");
            //指定自定义的排序规则
            sqlContext.IsCustomizeOrder = true;
            return sqlContext;
        }
        #endregion

        #region 数据权限过滤字段与字典的映射,不传入列表采用默认规则(已经定义好规则)如下:"DepartmentDTO"--"iddepartment","PersonDTO"--"idclerk","WarehouseDTO"-"idwarehouse","PartnerDTO"-"idpartner","InventoryDTO"-"idinventory"
        /// <summary>
        /// A new dictionary is built on each call. Besides the default permission types it adds
        /// ProjectDTO, and it points the warehouse and inventory checks at receipt detail columns
        /// and the rest at receipt header columns.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> s_dataAuthFieldMapping = new Dictionary<string, string>();
            s_dataAuthFieldMapping["DepartmentDTO"] = "RRecord.iddepartment";
            s_dataAuthFieldMapping["PersonDTO"] = "RRecord.idclerk";
            s_dataAuthFieldMapping["WarehouseDTO"] = "RRecord_b.idwarehouse";
            s_dataAuthFieldMapping["PartnerDTO"] = "RRecord.idpartner";
            s_dataAuthFieldMapping["InventoryDTO"] = "RRecord_b.idinventory";
            //暂存工程档案项目
            s_dataAuthFieldMapping["ProjectDTO"] = "RRecord_b.IDProject";
            return s_dataAuthFieldMapping;
        }
        #endregion

        #region 版本类型
        /// <summary>
        /// The leading comma lets this column list be spliced straight after another column in both
        /// branches of the working-table query.
        /// </summary>
        private string freeItem = ",AssistantBook.freeitem0,AssistantBook.freeitem1,AssistantBook.freeitem2,AssistantBook.freeitem3,AssistantBook.freeitem4,AssistantBook.freeitem5,AssistantBook.freeitem6,AssistantBook.freeitem7,AssistantBook.freeitem8,AssistantBook.freeitem9";
        private UserInfo GetUserInfoByCallType()
        {
            UserInfo retUserInfo = null;
            UserSession session = SessionManager.getSession();
            // The cast throws InvalidCastException if the session holds some other type under
            // "userInfo"; a null entry passes through as null.
            retUserInfo = (UserInfo)session["userInfo"];
            return retUserInfo;
        }


        /// <summary>
        /// 根据版本类型来返回不同的数据量等
        /// </summary>
        /// <returns></returns>
        private int VersionContorlByVersionType()
        {
            // The version types map to codes 1 to 5, a missing user gives -1 and any other version
            // gives -2; InitReportSqlContext only checks for 1.
            UserInfo userInfo = this.GetUserInfoByCallType();
            //异常控制 为空取全部
            if (null == userInfo)
            {
                return -1;
            }
            switch (userInfo.VersionType)
            {
                //精简版
                case VersionTypeEnum.VersionJ:
                    {
                        return 1;
                    }
                //专业版
                case VersionTypeEnum.VersionP:
                    {
                        return 2;
                    }
                //简易版
                case VersionTypeEnum.VersionJY:
                    {
                        return 3;
                    }
                //标准版
                case VersionTypeEnum.VersionB:
                    {
                        return 4;
                    }
                //企业版
                case VersionTypeEnum.VersionE:
                    {
                        return 5;
                    }
                default:
                    {
                        return -2;
                    }
            }
        }
        #endregion
    }

}
