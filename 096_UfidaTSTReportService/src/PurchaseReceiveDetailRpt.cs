/*
 * Builds the SQL for a detail report over the RDRecord header and RDRecord_b line tables, limited
 * to two fixed voucher type IDs. InitReportSqlContext first runs the base setup, then adds
 * field-to-column mappings and the data-permission column map to the context. GetReportSql later
 * puts the query together in this order: select, joins, where, data-permission fragment, order by.
 * The where clause comes from one of two paths. In drill-through ("associate") mode, rows are
 * limited to line IDs that the IReportAssociate service returns for the source report. Otherwise
 * the search plan's conditions are used, with extra organisation, source-type, voucher-type and
 * accounting-state filters. Both paths then add the expiry filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.SCM.Base;



namespace Ufida.T.ST.Report.Service
{
    public class PurchaseReceiveDetailRpt : DetailReportTemplateBase
    {
        /// <summary>
        /// Fragments are concatenated without separators, so each piece from sqlResult must carry
        /// its own spacing and keywords.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sbSql = new StringBuilder("select ");
            sbSql.Append(sqlResult.SelectSql);
            // The marketing-organisation table is joined only when the generated joins lack it,
            // which keeps the table from being joined twice.
            if (!sqlResult.JoinSql.Contains("AA_MarketingOrgan"))
            {
                sqlResult.JoinSql = sqlResult.JoinSql + "left join AA_MarketingOrgan as RDRecord_MarketingOrgan on RDRecord_MarketingOrgan.id=RDRecord.idmarketingOrgan";
            }
            sbSql.Append(sqlResult.JoinSql);
            string srtWhere = "";
            string strOpenRowWhere = "";
            // In both associate search types, sqlResult.WhereSql and the search-plan filters are
            // ignored. The where clause is built only from the drill-through IDs.
            if (((ReportSqlContext)this.sqlContext).ReportSearchType == ReportSearchType.AssociateDetail
                || ((ReportSqlContext)this.sqlContext).ReportSearchType == ReportSearchType.AssociateDetailDynamicPaging)
            {
                ///条件的联查在这里面查询并拼接查询条件
                IReportAssociate ss = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;
                string sourceName = ((ReportSqlContext)this.sqlContext).QueryString["SourceReportName"];
                // queryContext.ReportName is overwritten with the source report name before
                // ExecuteAssociate runs, so the associate service resolves IDs for the report the
                // user drilled from. The name stays changed after this method returns.
                this.queryContext.ReportName = ((ReportSqlContext)this.sqlContext).QueryString["SourceReportName"];
                // With no SourceReportName in the query string, no ID filter is added and srtWhere
                // holds only what the expiry step appends later.
                if (sourceName != null)
                {
                    // The DetailIDSql returned by the service is embedded as an IN subquery on
                    // RDRecord_b.id, so it must be a single-column select.
                    srtWhere = srtWhere + " where ( RDrecord_b.id in (" + ss.ExecuteAssociate(this.queryContext).DetailIDSql + "))";
                    // Source names are compared case-insensitively, so "ST_RDSTempValueRpt" and
                    // "st_rdstempvaluerpt" take the same branch.
                    if (String.Compare(sourceName, "st_rdstempvaluerpt", StringComparison.OrdinalIgnoreCase) == 0
                        || String.Compare(sourceName, "pu_purchaseintegratedsumrpt", StringComparison.OrdinalIgnoreCase) == 0
                        || String.Compare(sourceName, "pu_purchaseorderexecuterpt", StringComparison.OrdinalIgnoreCase) == 0
                        || String.Compare(sourceName, "pu_purchasearrivalsumrpt", StringComparison.OrdinalIgnoreCase) == 0
                        || String.Compare(sourceName, "sa_saleorderpurchaseexecutesumrpt", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        srtWhere += " and IDVoucherType in('9A2C7C5A-A428-4669-AA40-0AA07758241B','0CD1BD25-C2E3-4015-8044-6891F33A75CD')";
                    }
                    else if (String.Compare(sourceName, "pu_purchasearrivalexecuterpt", StringComparison.OrdinalIgnoreCase) != 0 ||
                        String.Compare(sourceName, "pu_puchaserequisitionexecuterpt", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        srtWhere += " and IDVoucherType in ('9A2C7C5A-A428-4669-AA40-0AA07758241B','0CD1BD25-C2E3-4015-8044-6891F33A75CD') ";
                    }
                    if (String.Compare(sourceName, "st_purchasereceivesumrpt", StringComparison.OrdinalIgnoreCase) == 0)//采购入库汇总表
                    {
                        srtWhere += " and IDVoucherType in ('9A2C7C5A-A428-4669-AA40-0AA07758241B','0CD1BD25-C2E3-4015-8044-6891F33A75CD') ";
                    }
                }
            }
            else
            {
                // The normal search starts from the search plan's own where clause, and every
                // filter below is appended after it with "and".
                srtWhere = sqlResult.WhereSql;
                // Adds the condition on RDRecord.IdmarketingOrgan built from the search plan's
                // organisation choice.
                srtWhere += STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", ((ReportSqlContext)this.sqlContext).SearchPlanInfo);
                //单据来源增强
                if ((((ReportSqlContext)this.sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"] != null) && ((((ReportSqlContext)this.sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.Length != 0) && (((ReportSqlContext)this.sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.ToLower().Contains("5399d7a6-8b61-459a-ac53-5c208d1bc871"))))
                {
                    // When the chosen source voucher type includes this ID, the equality generated
                    // in WhereSql is widened to an IN over this ID and a second one. Replace is a
                    // literal, case-sensitive text match on "='" plus the lowercase ID, so other
                    // spellings are left as they are.
                    srtWhere = srtWhere.Replace("='5399d7a6-8b61-459a-ac53-5c208d1bc871'", " in ('5399d7a6-8b61-459a-ac53-5c208d1bc871','8813103d-65d9-4b58-8888-dbd028d4005f')");
                }
                // This voucher-type restriction is appended on every non-associate search,
                // whatever the user selected.
                srtWhere += " and IDVoucherType in('9A2C7C5A-A428-4669-AA40-0AA07758241B','0CD1BD25-C2E3-4015-8044-6891F33A75CD') ";
                //核算状态增强
                if ((((ReportSqlContext)this.sqlContext).SearchPlanInfo.SearchPlanItems["AccountState.Code"] != null) && ((((ReportSqlContext)this.sqlContext).SearchPlanInfo.SearchPlanItems["AccountState.Code"].BeginValue != "")))
                {
                    // "Account" and "NoAccount" are matched case-insensitively, and each maps to
                    // one fixed AccountState ID. Any other non-empty value adds no
                    // accounting-state condition.
                    if (String.Compare(((ReportSqlContext)this.sqlContext).SearchPlanInfo.SearchPlanItems["AccountState.Code"].BeginValue, "Account", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        srtWhere += " and RDRecord.AccountState='6EC932E6-F732-4DD9-851B-A9CC05828DDE'";
                    }
                    else if (String.Compare(((ReportSqlContext)this.sqlContext).SearchPlanInfo.SearchPlanItems["AccountState.Code"].BeginValue, "NoAccount", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        srtWhere += " and RDRecord.AccountState='45964261-F94E-40CA-8643-B483034FEAAB'";
                    }
                }
            }

            if (strOpenRowWhere.Length != 0)//过滤列包含打开行
            {
                sbSql.Append(strOpenRowWhere);
            }
            // The expiry filter is appended on both paths, after the voucher filters and before
            // the data-permission fragment, so it always ends up inside the where clause.
            string strExpiryWhere = SCMHelper.GetExpiryWhereSql((ReportSqlContext)sqlContext);
            srtWhere += strExpiryWhere;
            sbSql.Append(srtWhere);
            sbSql.Append(sqlResult.DataAuthSql);
            sbSql.Append(sqlResult.OrderBySql);
            return sbSql.ToString();
        }

        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // The base setup runs first and creates this.sqlContext. The additions below would be
            // lost or fail if they ran before it.
            base.InitReportSqlContext(c);
            sqlContext = this.sqlContext;
            ((ReportSqlContext)sqlContext).SpecialFields.Add("ReceiveQuantity", "RDRecord_b.Quantity");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("Amount", "RDRecord_b.Amount");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("VendorInventoryCode", "RDRecord_b.VendorInventoryCode");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("OrigRate", "RDRecord_b.taxRate");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("ChangeRate", "RDRecord_b.ChangeRate");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("SourceVoucherCode", "RDRecord_b.SourceVoucherCode");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("SaleOrderCode", "RDRecord_b.SaleOrderCode");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("cumulativeSettlementQuantity", "cumulativeSettlementBaseQuantity");
            ((ReportSqlContext)sqlContext).DataAuthFieldMapping = PurchaseReceiveDetailRpt.GetDataAuthFieldMapping();
            return sqlContext;
        }

        /// <summary>
        /// 数据权限字段映射
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // A new dictionary is built on each call, so callers may change the result freely.
            // Because values are set through the indexer, assigning the same key twice keeps the
            // last value. Department, person, user and partner map to header (RDRecord) columns;
            // warehouse, inventory and project map to line (RDRecord_b) columns.
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();

            dataAuthFieldMapping["DepartmentDTO"] = "RDRecord.iddepartment";
            dataAuthFieldMapping["PersonDTO"] = "RDRecord.idclerk";
            dataAuthFieldMapping["UserDTO"] = "RDRecord.makerId";
            dataAuthFieldMapping["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            dataAuthFieldMapping["PartnerDTO"] = "RDRecord.idpartner";
            dataAuthFieldMapping["InventoryDTO"] = "RDRecord_b.idinventory";
            dataAuthFieldMapping["ProjectDTO"] = "RDRecord_b.idproject";

            return dataAuthFieldMapping;
        }
    }
}
