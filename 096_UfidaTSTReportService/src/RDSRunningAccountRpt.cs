/*
 * Builds an inventory running-account report by running SQL Server statements that write its rows
 * into tables, rather than by returning a query for the caller to run. InitReportSqlContext
 * prepares the shared sqlContext with join mappings, field substitutions and hidden fields.
 * GetReportSql then asks the report SQL interpreter for select lists several times, each time with
 * different SpecialFields. It writes opening-balance, per-period total and per-voucher detail rows
 * into two TEMP_0_ST_ work tables, and unions them into the table named by
 * sqlContext.DbTempTableName, sorted by GetOrderBY. GetFilterSqlDic and GetQueryContextWhereSQL
 * turn warehouse, inventory and batch filters into SQL, and CreateReportModel fills printed header
 * items from the filtered inventory. GetReportSql stores the sub-unit column in idUnit, which
 * HandleReportQueryResult later hands to the client.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Collections;
using System.Web;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.Query;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Query.DTO;
using Ufida.T.BAP.BusinessApplication.Util;
using Ufida.T.ST.DTO;
using Ufida.T.ST.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base.Report.Cache;
using Ufida.T.SM.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.BAP.Util;
using Ufida.T.EAP.DataStruct.Entity;
using Ufida.T.SCM.Base;

//\SCM\ST\ST_BLL\Report\Service
namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// Detail report whose query work happens inside GetReportSql; its members read the inherited
    /// sqlContext and queryContext, and sqlContext is the one InitReportSqlContext creates.
    /// </summary>
    public class RDSRunningAccountRpt : DetailReportTemplateBase
    {
        /// <summary>
        /// Inventory column that names the sub-unit, taken from SCMHelper.GetSubUnit during
        /// GetReportSql. It is spliced into the ReportSubunitName and ReportSubunitPrice join
        /// conditions and returned to the client as idSubunit, so it stays null until GetReportSql
        /// has run on this instance.
        /// </summary>
        private string idUnit;//当前子单位
        /// <summary>
        /// Fills sqlContext.DbTempTableName with the finished report rows and returns only a
        /// constant statement. It works in stages. First it turns the incoming sqlResult into a
        /// detail template and derives a second template grouped per inventory and unit. It then
        /// creates two empty work tables from the detail template and inserts the opening rows,
        /// and, for each accounting period from beginDate to endDate, one set of total rows plus
        /// the detail rows. Finally it reads both work tables back through two more interpreter
        /// passes and unions them into the final table. Every SQL fragment fed to the templates
        /// goes through AppendFormat, so it must not contain literal braces.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // Both ends of the range come from the search plan: a selected Period wins over
            // VoucherDate, and missing values fall back to the enable date or the system end date,
            // as GetBeginDate and GetEndDate work out.
            DateTime beginDate = GetBeginDate(sqlContext.SearchPlanInfo.SearchPlanItems);
            DateTime endDate = GetEndDate(sqlContext.SearchPlanInfo.SearchPlanItems);
            if (sqlContext.SearchPlanInfo.SearchPlanItems["Inventory.Code"] != null && sqlContext.SearchPlanInfo.SearchPlanItems["Inventory.Code"].BeginValue == "")
            {
                sqlContext.SearchPlanInfo.SearchPlanItems["Inventory.Code"].BeginValue = "";
            }
            if (sqlContext.SearchPlanInfo.SearchPlanItems["Warehouse.Code"] != null && sqlContext.SearchPlanInfo.SearchPlanItems["Warehouse.Code"].BeginValue != null && sqlContext.SearchPlanInfo.SearchPlanItems["Warehouse.Code"].BeginValue == "")
            {
                sqlContext.SearchPlanInfo.SearchPlanItems["Warehouse.Code"].BeginValue = "";
            }

            // When the report is opened from ST_CurrentStockRpt, the search plan dates are
            // ignored: the range ends now and starts three months earlier, but never before the
            // system begin date. For example, if the system began one month ago, the range starts
            // at that begin date; if it began two years ago, the range starts three months before
            // now.
            if (sqlContext.ReportSearchType == ReportSearchType.Source && sqlContext.QueryString["SourceReportName"] == "ST_CurrentStockRpt")
            {
                endDate = DateTime.Now;
                //查询系统启用日期之前3个月的数据
                if (DateTime.Parse(ReportDateHelper.GetSysBeginDate()) >= endDate.AddMonths(-3))
                {
                    beginDate = DateTime.Parse(ReportDateHelper.GetSysBeginDate());
                }
                else
                {
                    beginDate = endDate.AddMonths(-3);
                }
                // The where text is replaced with a bare condition plus the filter marker, so
                // conditions the interpreter built from the search plan do not apply in this
                // linked view; the marker is filled from the query string below.
                sqlResult.WhereSql = " where 1=1 $_WhereSqlForFilter$ ";
            }

            // AddFilterOpe appends the disabled-inventory and expiry conditions; it may also
            // remove the Inventory.Disabled item from the shared search plan, which changes what
            // its later calls see.
            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);
            // The $_WhereSqlForFilter$ marker is swapped for the filter-pane or query-string
            // conditions built by GetQueryContextWhereSQL; if the marker is absent, Replace leaves
            // the text unchanged.
            sqlResult.WhereSql = sqlResult.WhereSql.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext));
            //对单据状态控制 ， 查询状态默认为审核状态
            if (sqlContext.SearchPlanInfo.SearchPlanItems["IsAudit"] == null || sqlContext.SearchPlanInfo.SearchPlanItems["IsAudit"].BeginValue != "1")
            {
                // Unless the IsAudit item is present with BeginValue "1", only rows whose voucher
                // state equals this fixed id are kept; a missing item behaves the same as any
                // value other than "1".
                sqlResult.WhereSql += " and RDDetail.voucherstate='CB61249F-8222-44E0-B177-61FBC108AB61' ";
            }
            //根据IsRDAdjust对调整单据过滤。
            if (sqlContext.SearchPlanInfo.SearchPlanItems["IsRDAdjust"] == null || sqlContext.SearchPlanInfo.SearchPlanItems["IsRDAdjust"].BeginValue == "0")
            {
                // With IsRDAdjust missing or "0", every occurrence of the table name ST_RDDetail
                // in the join text becomes ST_RDAdjust, so the detail template reads from that
                // table while keeping the RDDetail alias that all other fragments use.
                sqlResult.JoinSql = sqlResult.JoinSql.Replace("ST_RDDetail", "ST_RDAdjust");
            }
            //销售组织
            string strMarketingOrgan = STSqlHelper.GetChildMarketingOrganSql("RDDetail.idmarketingOrgan", "", sqlContext.SearchPlanInfo);
            // The marketing-organization condition is kept in strMarketingOrgan because the
            // grouped template built later appends the same text to its own where clause.
            sqlResult.WhereSql = sqlResult.WhereSql + strMarketingOrgan;

            StringBuilder reportSql = new StringBuilder();
            // Turns the interpreted select list into a composite format string. {0} receives the
            // Period and eap_reportrowtype columns, {1} the quantity, amount, price and date
            // columns, and {2} the trailing columns, which may end with an INTO clause. {3} and
            // {4}, added after the joins, take the where text and extra conditions. Every caller
            // must supply all five arguments in this order.
            sqlResult.SelectSql = @"  select {0},{1}" + sqlResult.SelectSql +
                ",RDDetail.IDWarehouse IDWarehouse,RDDetail.IDInventory IDInventory,RDDetail.IDPartner IDPartner,Partner.Name Partner,Partner.Code PartnerCode,{2}";

            // Each standard join is added only if the join text does not already mention the
            // alias. Contains is a plain substring test, so a longer name that includes the word
            // also counts as present: PartnerClass contains Partner, and SourceVoucherType
            // contains VoucherType. The BaseUnit join after these checks is appended with no check
            // at all.
            if (!sqlResult.JoinSql.Contains("Partner"))
                sqlResult.JoinSql += "Left  JOIN AA_Partner AS Partner ON RDDetail.idpartner=Partner.id ";
            if (!sqlResult.JoinSql.Contains("VoucherType"))
                sqlResult.JoinSql += "INNER JOIN SM_VoucherType AS VoucherType ON RDDetail.idVoucherType=VoucherType.id ";
            if (!sqlResult.JoinSql.Contains("SourceVoucherType"))
                sqlResult.JoinSql += "Left  JOIN SM_VoucherType AS SourceVoucherType ON RDDetail.IDSourceVoucherType=SourceVoucherType.id  ";
            if (!sqlResult.JoinSql.Contains("Project"))
                sqlResult.JoinSql += " Left  JOIN AA_Project as Project ON RDDetail.IDProject = Project.id ";
            if (!sqlResult.JoinSql.Contains("State"))
                sqlResult.JoinSql += "Left  JOIN (select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') AS State ON RDDetail.VoucherState=State.id ";
            //主计量单位,主计量单位 选择 重量换算率，独立换算率的单位时，数量统计报表数量按照主计量单位统计。
            sqlResult.JoinSql += " LEFT JOIN AA_Unit BaseUnit ON RDDetail.idbaseunit=BaseUnit.id ";
            if (!sqlResult.JoinSql.Contains("AA_Inventory"))
                sqlResult.JoinSql += " LEFT JOIN AA_Inventory Inventory ON RDDetail.IDInventory=Inventory.id";

            // GetSubUnit picks an Inventory column name, using DefaultUnit as its default. The
            // result is written unquoted into the two ON clauses below, so it has to be a real
            // column of AA_Inventory for the query to run.
            idUnit = SCMHelper.GetSubUnit(sqlContext, DefaultUnit);//取当前子单位
            string left = string.Format(" Inventory.{0}=ReportSubunitName.id", idUnit);
            sqlResult.JoinSql += string.Format(" LEFT join AA_Unit AS ReportSubunitName ON {0}", left);
            // The price join matches both the chosen sub-unit and the inventory id, so each detail
            // row picks up the unit-price rows of its own inventory in that sub-unit.
            left = string.Format(" ReportSubunitPrice.idunit=Inventory.{0} and Inventory.id=ReportSubunitPrice.Idinventory", idUnit);
            sqlResult.JoinSql += string.Format(" LEFT join AA_InventoryUnitPrice AS ReportSubunitPrice ON {0}", left);

            //数量报表
            reportSql.Append(sqlResult.SelectSql.Replace("Batch batch,", ""));
            // The select text copied above has the exact fragment "Batch batch," removed first.
            // {3} and {4} are reserved after the joins; with no GROUP BY, this template yields one
            // output row per detail row.
            reportSql.Append(sqlResult.JoinSql);
            reportSql.Append(" {3} {4}");

            //特殊字段:不使用对应表的字段，而需要置空时：
            sqlContext.SpecialFields.Clear();
            // The second interpreter pass below builds a list grouped only by inventory and unit
            // columns, so every per-voucher field is overridden here with a literal: an empty GUID
            // for ids, and an empty string or null for texts and dates. Literals need no GROUP BY
            // entry. Clearing first drops the column expressions registered by
            // InitReportSqlContext.
            sqlContext.SpecialFields.Add("IDRDRecord", "'00000000-0000-0000-0000-000000000000'");
            sqlContext.SpecialFields.Add("IDRDStyle", "'00000000-0000-0000-0000-000000000000'");
            sqlContext.SpecialFields.Add("RDStyleCode", "''");
            sqlContext.SpecialFields.Add("RDStyle", "''");
            sqlContext.SpecialFields.Add("IDDepartment", "'00000000-0000-0000-0000-000000000000'");
            sqlContext.SpecialFields.Add("DepartmentCode", "''");
            sqlContext.SpecialFields.Add("Department", "''");
            sqlContext.SpecialFields.Add("IDClerk", "'00000000-0000-0000-0000-000000000000'");
            sqlContext.SpecialFields.Add("ClerkCode", "''");
            sqlContext.SpecialFields.Add("Clerk", "''");
            sqlContext.SpecialFields.Add("IDPartnerClass", "'00000000-0000-0000-0000-000000000000'");
            sqlContext.SpecialFields.Add("PartnerClass", "''");
            sqlContext.SpecialFields.Add("PartnerClassCode", "''");
            sqlContext.SpecialFields.Add("IDInventoryClass", "'00000000-0000-0000-0000-000000000000'");
            sqlContext.SpecialFields.Add("InventoryClassCode", "''");
            sqlContext.SpecialFields.Add("InventoryClass", "''");
            sqlContext.SpecialFields.Add("VoucherCode", "null");
            sqlContext.SpecialFields.Add("IDWarehouse", "'00000000-0000-0000-0000-000000000000'");
            sqlContext.SpecialFields.Add("WarehouseCode", "''");
            sqlContext.SpecialFields.Add("Warehouse", "''");
            sqlContext.SpecialFields.Add("IDBaseUnit", "'00000000-0000-0000-0000-000000000000'");
            sqlContext.SpecialFields.Add("BaseUnitCode", "''");
            sqlContext.SpecialFields.Add("BaseUnit", "''");
            sqlContext.SpecialFields.Add("IDSubUnit", "'00000000-0000-0000-0000-000000000000'");
            sqlContext.SpecialFields.Add("SubUnitCode", "''");
            sqlContext.SpecialFields.Add("SubUnit", "''");
            sqlContext.SpecialFields.Add("State", "''");
            sqlContext.SpecialFields.Add("IAState", "''");
            sqlContext.SpecialFields.Add("Memo", "''");
            sqlContext.SpecialFields.Add("Maker", "''");
            sqlContext.SpecialFields.Add("MadeDate", "''");
            sqlContext.SpecialFields.Add("Auditor", "''");
            sqlContext.SpecialFields.Add("AuditDate", "null");
            sqlContext.SpecialFields.Add("Reviewer", "''");
            sqlContext.SpecialFields.Add("InventoryCode", "''");
            sqlContext.SpecialFields.Add("Inventory", "''");
            sqlContext.SpecialFields.Add("InventoryShorthand", "''");
            sqlContext.SpecialFields.Add("Specification", "''");
            sqlContext.SpecialFields.Add("SourceVoucherCode", "''");
            sqlContext.SpecialFields.Add("SaleOrderCode", "null");
            sqlContext.SpecialFields.Add("ReceiveVoucherCode", "''");
            sqlContext.SpecialFields.Add("Batch", "''");
            sqlContext.SpecialFields.Add("ExpiryDate", "null");
            sqlContext.SpecialFields.Add("ProductionDate", "null");
            sqlContext.SpecialFields.Add("ExpiredUnit", "null");
            sqlContext.SpecialFields.Add("Expired", "null");

            sqlContext.SpecialFields.Add("FreeItem0", "''");
            sqlContext.SpecialFields.Add("FreeItem1", "''");
            sqlContext.SpecialFields.Add("FreeItem2", "''");
            sqlContext.SpecialFields.Add("FreeItem3", "''");
            sqlContext.SpecialFields.Add("FreeItem4", "''");
            sqlContext.SpecialFields.Add("FreeItem5", "''");
            sqlContext.SpecialFields.Add("FreeItem6", "''");
            sqlContext.SpecialFields.Add("FreeItem7", "''");
            sqlContext.SpecialFields.Add("FreeItem8", "''");
            sqlContext.SpecialFields.Add("FreeItem9", "''");
            //常用自定义项
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc1", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc2", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc3", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc4", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc5", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm1", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm2", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm3", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm4", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm5", "null");
            sqlContext.SpecialFields.Add("IDSourceVoucherType", "'00000000-0000-0000-0000-000000000000'");//来源单据类别
            sqlContext.SpecialFields.Add("SourceVoucherType", "''");//来源单据类别
            sqlContext.SpecialFields.Add("SourceVoucherTypeCode", "''");//来源单据类别编码
            sqlContext.SpecialFields.Add("IDBusinessType", "'00000000-0000-0000-0000-000000000000'");//业务类型
            sqlContext.SpecialFields.Add("BusinessType", "''");//业务
            sqlContext.SpecialFields.Add("BusinessTypeCode", "''");//业务类型编码
            sqlContext.SpecialFields.Add("VoucherTypeCode", "''");//单据类型
            sqlContext.SpecialFields.Add("VoucherDate", "null");//单据日期
            sqlContext.SpecialFields.Add("Brand", "null");
            sqlContext.SpecialFields.Add("IDProject", "null");
            sqlContext.SpecialFields.Add("Project", "null");
            sqlContext.SpecialFields.Add("projectClassID", "null");
            sqlContext.SpecialFields.Add("projectClassName", "null");
            sqlContext.SpecialFields.Add("marketingOrganID", "null");
            sqlContext.SpecialFields.Add("marketingOrganName", "null");
            sqlContext.SpecialFields.Add("marketingOrganCode", "null");
            sqlContext.SpecialFields.Add("SaleOrderID", "null");

            sqlContext.SpecialFields.Add("pubuserdefnvc1", "null");
            sqlContext.SpecialFields.Add("pubuserdefnvc2", "null");
            sqlContext.SpecialFields.Add("pubuserdefnvc3", "null");
            sqlContext.SpecialFields.Add("pubuserdefnvc4", "null");
            sqlContext.SpecialFields.Add("pubuserdefnvc5", "null");
            sqlContext.SpecialFields.Add("pubuserdefnvc6", "null");
            sqlContext.SpecialFields.Add("pubuserdefdecm1", "null");
            sqlContext.SpecialFields.Add("pubuserdefdecm2", "null");
            sqlContext.SpecialFields.Add("pubuserdefdecm3", "null");
            sqlContext.SpecialFields.Add("pubuserdefdecm4", "null");
            sqlContext.SpecialFields.Add("pubuserdefdecm5", "null");
            sqlContext.SpecialFields.Add("pubuserdefdecm6", "null");
            sqlContext.SpecialFields.Add("bodypubuserdefdecm1", "null");
            sqlContext.SpecialFields.Add("bodypubuserdefdecm2", "null");
            sqlContext.SpecialFields.Add("bodypubuserdefdecm3", "null");
            sqlContext.SpecialFields.Add("bodypubuserdefdecm4", "null");
            sqlContext.SpecialFields.Add("bodypubuserdefnvc1", "null");
            sqlContext.SpecialFields.Add("bodypubuserdefnvc2", "null");
            sqlContext.SpecialFields.Add("bodypubuserdefnvc3", "null");
            sqlContext.SpecialFields.Add("bodypubuserdefnvc4", "null");
            sqlContext.SpecialFields.Add("InventoryBarCode", "null");

            //不显示的字段列表
            sqlContext.NoShowFields.Add("IDPartner");
            sqlContext.NoShowFields.Add("IDInventory");
            sqlContext.NoShowFields.Add("PartnerCode");
            sqlContext.NoShowFields.Add("Partner");
            sqlContext.NoShowFields.Add("VoucherDate");

            // Second interpretation of the same context, now with the literal overrides. Its
            // select list must produce the same columns in the same order as sqlResult's, because
            // its rows are later inserted, without a column list, into a table shaped by the
            // detail template.
            ReportSqlResult reportSqlResult1 = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(sqlContext);
            // Same linked-view reset as for the detail template; the marker is filled further
            // down, once the work tables exist.
            if (sqlContext.ReportSearchType == ReportSearchType.Source && sqlContext.QueryString["SourceReportName"] == "ST_CurrentStockRpt")
            {
                reportSqlResult1.WhereSql = " where 1=1 $_WhereSqlForFilter$ ";
            }

            StringBuilder reportSql1 = new StringBuilder();
            // Unlike the detail template, the warehouse, inventory and partner columns are
            // constants here, so grouped rows carry no per-row ids in these positions.
            reportSqlResult1.SelectSql = @"  select {0},{1}" + reportSqlResult1.SelectSql +
                               ",NULL IDWarehouse,NULL IDInventory,NULL IDPartner,'' Partner,'' PartnerCode,{2} ";
            // Joins are added under the same substring rule; the Customer alias, and the
            // CustomerClass join that refers to it, appear only in this grouped template.
            if (!reportSqlResult1.JoinSql.Contains("Customer"))
                reportSqlResult1.JoinSql += " LEFT  JOIN AA_Partner AS Customer ON RDDetail.idpartner=Customer.id ";
            if (!reportSqlResult1.JoinSql.Contains("CustomerClass"))
                reportSqlResult1.JoinSql += " LEFT  JOIN AA_PartnerClass CustomerClass ON Customer.idpartnerClass=CustomerClass.id ";
            if (!reportSqlResult1.JoinSql.Contains("VoucherType"))
                reportSqlResult1.JoinSql += " INNER JOIN SM_VoucherType AS VoucherType ON RDDetail.idVoucherType= VoucherType.id ";
            if (!reportSqlResult1.JoinSql.Contains("SourceVoucherType"))
                reportSqlResult1.JoinSql += " LEFT  JOIN SM_VoucherType AS SourceVoucherType ON RDDetail.IDSourceVoucherType=SourceVoucherType.id ";
            if (!sqlResult.JoinSql.Contains("Project"))
                sqlResult.JoinSql += " Left  JOIN AA_Project as Project ON RDDetail.IDProject = Project.id ";
            if (!reportSqlResult1.JoinSql.Contains("State"))
                reportSqlResult1.JoinSql += " LEFT  JOIN (select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') AS State ON RDDetail.VoucherState=State.id ";
            //主计量单位 选择 重量换算率，独立换算率的单位时，数量统计报表数量按照主计量单位统计。
            reportSqlResult1.JoinSql += " LEFT JOIN AA_Unit BaseUnit ON RDDetail.idbaseunit=BaseUnit.id ";
            if (!reportSqlResult1.JoinSql.Contains("AA_Inventory"))
                reportSqlResult1.JoinSql += " LEFT JOIN AA_Inventory Inventory ON RDDetail.IDInventory=Inventory.id";

            // Recomputed with the same arguments as for the detail template, so both templates
            // join ReportSubunitName and ReportSubunitPrice through the same inventory column.
            idUnit = SCMHelper.GetSubUnit(sqlContext, DefaultUnit);//取当前子单位
            left = string.Format(" Inventory.{0}=ReportSubunitName.id", idUnit);
            reportSqlResult1.JoinSql += string.Format(" LEFT join AA_Unit AS ReportSubunitName ON {0}", left);
            left = string.Format(" ReportSubunitPrice.idunit=Inventory.{0} and Inventory.id=ReportSubunitPrice.Idinventory", idUnit);
            reportSqlResult1.JoinSql += string.Format(" LEFT join AA_InventoryUnitPrice AS ReportSubunitPrice ON {0}", left);

            //对单据状态控制 ， 查询状态默认为审核状态
            if (sqlContext.SearchPlanInfo.SearchPlanItems["IsAudit"] == null || sqlContext.SearchPlanInfo.SearchPlanItems["IsAudit"].BeginValue != "1")
            {
                // The voucher-state and IsRDAdjust rules are repeated for this template, because
                // it was generated separately and does not carry the changes made to sqlResult.
                reportSqlResult1.WhereSql += " and RDDetail.voucherstate='CB61249F-8222-44E0-B177-61FBC108AB61' ";
            }
            if (sqlContext.SearchPlanInfo.SearchPlanItems["IsRDAdjust"] == null || sqlContext.SearchPlanInfo.SearchPlanItems["IsRDAdjust"].BeginValue == "0")
            {
                reportSqlResult1.JoinSql = reportSqlResult1.JoinSql.Replace("ST_RDDetail", "ST_RDAdjust");
            }
            // AddFilterOpe runs again on this where text; if the first call removed
            // Inventory.Disabled from the search plan, nothing is added for that item this time,
            // but expiry conditions are appended again.
            reportSqlResult1.WhereSql = AddFilterOpe(reportSqlResult1.WhereSql);
            reportSqlResult1.WhereSql += strMarketingOrgan;

            reportSql1.Append(reportSqlResult1.SelectSql);
            reportSql1.Append(reportSqlResult1.JoinSql);
            reportSql1.Append(" {3}  {4}");
            // Groups by inventory, base unit and the sub-unit price columns. Every non-aggregated
            // column of this template must be a literal or one of these; the SpecialFields
            // overrides and the {2} arguments used with this template keep to that.
            reportSql1.Append("  group by RDDetail.IDInventory ,BaseUnit.changetype1,ReportSubunitPrice.idunit,RDDetail.idbaseunit,ReportSubunitPrice.rateofexchange");

            //临时表统计前的数据
            string tempTableName = "TEMP_0_ST_" + sqlContext.DbTempTableName;
            string tempTableName1 = "TEMP_0_ST_" + sqlContext.DbTempTableName + "1";

            // Each work table is truncated and dropped first if a user table of that name exists,
            // so a rerun with the same DbTempTableName starts empty; every statement takes a fresh
            // session from the factory.
            DBSession dbSession = DBSessionFactory.getUserCtrlTranSession();
            dbSession.execute(" if exists (select name from sysobjects where id = object_id(N'" + tempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)"
                + "begin truncate table " + tempTableName
                + "; drop table " + tempTableName + " end");
            dbSession = DBSessionFactory.getUserCtrlTranSession();
            dbSession.execute(" if exists (select name from sysobjects where id = object_id(N'" + tempTableName1 + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)"
                + "begin truncate table " + tempTableName1
                + "; drop table " + tempTableName1 + " end");

            StringBuilder selectSQlbefore = new StringBuilder();
            StringBuilder selectSQlbefore1 = new StringBuilder();
            // Creates the first work table by SELECT INTO with where 1=2, which copies the detail
            // template's column layout without copying any rows. The literal 1000.01 gives Period
            // a numeric type with two decimal places. The INTO clause sits in {2} at the end of
            // the select list, so it comes before the joins.
            selectSQlbefore.AppendFormat(reportSql.ToString(), new string[] { " 1000.01 as Period,10 eap_reportrowtype ",
                        @"(ISNULL(ArrivalBaseQuantity,0) -ISNULL(DispatchBaseQuantity,0)) as BeginBaseQuantity,"+SCMHelper.GetReportSubQuantity(QuantityPrecision,"BaseUnit","RDDetail.idbaseunit","(ISNULL(ArrivalBaseQuantity,0) -ISNULL(DispatchBaseQuantity,0))","(ISNULL(ArrivalSubQuantity,0) -ISNULL(DispatchSubQuantity,0))")+@"  as  BeginSubQuantity,(ISNULL(ArrivalBaseQuantity,0) -ISNULL(DispatchAmount,0)) as BeginAmount,0 as BeginPrice
                ,ISNULL(ArrivalBaseQuantity,0) as  ArrivalBaseQuantity,"+SCMHelper.GetReportSubQuantity(QuantityPrecision,"BaseUnit","RDDetail.idbaseunit","ArrivalBaseQuantity","ArrivalSubQuantity")+@"  as  ArrivalSubQuantity,ISNULL(ArrivalAmount,0) as  ArrivalAmount
                ,ISNULL(ArrivalPrice,0) as ArrivalPrice
                ,ISNULL(DispatchBaseQuantity,0) as  DispatchBaseQuantity,"+SCMHelper.GetReportSubQuantity(QuantityPrecision,"BaseUnit","RDDetail.idbaseunit","DispatchBaseQuantity","DispatchSubQuantity")+ @" as  DispatchSubQuantity,ISNULL(DispatchAmount,0) as DispatchAmount
                ,ISNULL(DispatchPrice,0) as  DispatchPrice
                ,(ISNULL(ArrivalBaseQuantity,0) -ISNULL(DispatchBaseQuantity,0)) as BaseQuantity,"+SCMHelper.GetReportSubQuantity(QuantityPrecision,"BaseUnit","RDDetail.idbaseunit","(ISNULL(ArrivalBaseQuantity,0) -ISNULL(DispatchBaseQuantity,0))","(ISNULL(ArrivalSubQuantity,0) -ISNULL(DispatchSubQuantity,0))")+ @" as  SubQuantity,(ISNULL(ArrivalAmount,0) -ISNULL(DispatchAmount,0)) as Amount
                ,0 Price,RDDetail.CreatedTime CreatedTime,VoucherDate as VoucherDate, ",
                        " VoucherType.Name VoucherType,BaseUnit.changetype1 AS ChangeType,ReportSubunitPrice.idunit AS IdUnit,RDDetail.idbaseunit AS IdBaseunit,ReportSubunitPrice.rateofexchange AS RateofExchange  Into "+tempTableName+" ",
                        " where 1=2 ", " " });
            // Same statement for the second work table, so both tables share one column layout and
            // the final union can read matching columns from each.
            selectSQlbefore1.AppendFormat(reportSql.ToString(), new string[] { " 1000.01 as Period,10 eap_reportrowtype ",
                        @"(ISNULL(ArrivalBaseQuantity,0) -ISNULL(DispatchBaseQuantity,0)) as BeginBaseQuantity,"+SCMHelper.GetReportSubQuantity(QuantityPrecision,"BaseUnit","RDDetail.idbaseunit","(ISNULL(ArrivalBaseQuantity,0) -ISNULL(DispatchBaseQuantity,0))","(ISNULL(ArrivalSubQuantity,0) -ISNULL(DispatchSubQuantity,0))")+@"  as  BeginSubQuantity,(ISNULL(ArrivalBaseQuantity,0) -ISNULL(DispatchAmount,0)) as BeginAmount
                ,0 as BeginPrice
                ,ISNULL(ArrivalBaseQuantity,0) as  ArrivalBaseQuantity,"+SCMHelper.GetReportSubQuantity(QuantityPrecision,"BaseUnit","RDDetail.idbaseunit","ArrivalBaseQuantity","ArrivalSubQuantity")+@"  as  ArrivalSubQuantity,ISNULL(ArrivalAmount,0) as  ArrivalAmount
                ,ISNULL(ArrivalPrice,0) as ArrivalPrice
                ,ISNULL(DispatchBaseQuantity,0) as  DispatchBaseQuantity,"+SCMHelper.GetReportSubQuantity(QuantityPrecision,"BaseUnit","RDDetail.idbaseunit","DispatchBaseQuantity","DispatchSubQuantity")+ @" as  DispatchSubQuantity,ISNULL(DispatchAmount,0) as DispatchAmount
                ,ISNULL(DispatchPrice,0) as  DispatchPrice
                ,(ISNULL(ArrivalBaseQuantity,0) -ISNULL(DispatchBaseQuantity,0)) as BaseQuantity,"+SCMHelper.GetReportSubQuantity(QuantityPrecision,"BaseUnit","RDDetail.idbaseunit","(ISNULL(ArrivalBaseQuantity,0) -ISNULL(DispatchBaseQuantity,0))","(ISNULL(ArrivalSubQuantity,0) -ISNULL(DispatchSubQuantity,0))")+ @" as  SubQuantity,(ISNULL(ArrivalAmount,0) -ISNULL(DispatchAmount,0)) as Amount
                ,0 Price,RDDetail.CreatedTime CreatedTime,VoucherDate as VoucherDate, ",
                        " VoucherType.Name VoucherType,BaseUnit.changetype1 AS ChangeType,ReportSubunitPrice.idunit AS IdUnit,RDDetail.idbaseunit AS IdBaseunit,ReportSubunitPrice.rateofexchange AS RateofExchange Into "+tempTableName1+" ",
                        " where 1=2 ", " " });

            dbSession = DBSessionFactory.getUserCtrlTranSession();
            dbSession.execute(selectSQlbefore.ToString());
            dbSession = DBSessionFactory.getUserCtrlTranSession();
            dbSession.execute(selectSQlbefore1.ToString());

            // current becomes the accounting period that contains beginDate; the loop below starts
            // from it and moves period by period through GetNextPeriodInfo.
            Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo accountInfo = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;
            Ufida.T.EAP.DataStruct.Context.PeriodDTO current = new Ufida.T.EAP.DataStruct.Context.PeriodDTO();
            accountInfo.GetPeriodInfo(beginDate, ref current);
            accountInfo.GetFirstPeriodInfo();

            // beginTime is the start of the window for each loop pass: beginDate for the first
            // period, then each following period's DBegin.
            DateTime beginTime = beginDate;//开始时间

            // Resource texts used as the VoucherType label, one for the opening rows and one for
            // each period-total row.
            string beginingTitle = Ufida.T.BAP.BusinessApplication.Util.BapResourceHelper.GetGlobalResourceText("ST", "ClientTip_Common_Report7");
            string voucherTypeTitle = Ufida.T.BAP.BusinessApplication.Util.BapResourceHelper.GetGlobalResourceText("ST", "ClientTip_RDRunningAccountRpt_Title1");

            //修改(对部门、人员、项目的单据类型分录查询时，如没有选择部门、人员、项目时，数据权限不应根据部门、人员、项目过滤)
            sqlResult.DataAuthSql = sqlResult.DataAuthSql.Replace("RDDetail.iddepartment is null", "RDDetail.iddepartment is null or RDDetail.iddepartment is not null ");
            // Each "column is null" test in the permission SQL for department, clerk, partner and
            // project becomes "is null or is not null", which every row satisfies. Those tests
            // therefore stop limiting rows wherever sqlResult.DataAuthSql is appended.
            sqlResult.DataAuthSql = sqlResult.DataAuthSql.Replace("RDDetail.idclerk is null", "RDDetail.idclerk is null or RDDetail.idclerk is not null  ");
            sqlResult.DataAuthSql = sqlResult.DataAuthSql.Replace("RDDetail.idpartner is null", "RDDetail.idpartner is null or RDDetail.idpartner  is not null  ");
            sqlResult.DataAuthSql = sqlResult.DataAuthSql.Replace("RDDetail.IDProject is null", "RDDetail.IDProject is null or RDDetail.IDProject  is not null  ");

            // The grouped template gets its filter marker filled only here; the detail template's
            // marker was filled at the start of the method.
            reportSqlResult1.WhereSql = reportSqlResult1.WhereSql.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext));

            ///期初
            selectSQlbefore = new StringBuilder();
            // Opening-balance rows use period 0.00 and row type 0, so they sort before all period
            // rows. Per group, they sum arrivals minus dispatches into BaseQuantity, SubQuantity
            // and Amount for vouchers dated before beginTime whose type code is not in the
            // excluded list. A voucher also needs either type SYS0911 or a date on or after the
            // system begin date. CreatedTime is the minimum date literal and VoucherDate is the
            // range start.
            selectSQlbefore.AppendFormat(reportSql1.ToString(), new string[] { " 0.00 as Period,0 eap_reportrowtype ",
                "0 BeginBaseQuantity\r\n                 ,0 BeginSubQuantity\r\n                 ,0 BeginAmount\r\n                 ,0 BeginPrice\r\n                 ,0 ArrivalBaseQuantity\r\n                 ,0 ArrivalSubQuantity\r\n                 ,0 ArrivalAmount,0 DispatchPrice\r\n                 ,0 DispatchBaseQuantity\r\n                 ,0 DispatchSubQuantity\r\n                 ,0 DispatchAmount\r\n                 ,0 DispatchPrice\r\n                 ,sum(ISNULL(ArrivalBaseQuantity,0) -ISNULL(DispatchBaseQuantity,0))  BaseQuantity,sum("+SCMHelper.GetReportSubQuantity(QuantityPrecision,"BaseUnit","RDDetail.idbaseunit","(ISNULL(ArrivalBaseQuantity,0) -ISNULL(DispatchBaseQuantity,0))","(ISNULL(ArrivalSubQuantity,0) -ISNULL(DispatchSubQuantity,0))")+@")  SubQuantity,sum(ISNULL(ArrivalAmount,0) -ISNULL(DispatchAmount,0)) Amount
                 ,0 Price
                 ,'0001-01-01 00:00:00' CreatedTime,'" + ReportDateHelper.GetBeginDate(beginTime)+"' as VoucherDate,",
                    "'" + beginingTitle+ "' VoucherType ,'00000000-0000-0000-0000-000000000000' AS ChangeType,'00000000-0000-0000-0000-000000000000' AS IdUnit,'00000000-0000-0000-0000-000000000000' AS IdBaseunit,null AS RateofExchange",
                    reportSqlResult1.WhereSql, "  and VoucherType.Code not in ( 'SYS0931','SYS0932','SYS0923') and RDDetail.VoucherDate<'" + ReportDateHelper.GetBeginDate(beginTime) + "' and (VoucherType.Code='SYS0911' or (RDDetail.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "')) " + sqlResult.DataAuthSql });

            dbSession = DBSessionFactory.getUserCtrlTranSession();
            // INSERT has no column list, so the grouped template's output has to line up column by
            // column with the detail-shaped work table.
            dbSession.execute(" INSERT " + tempTableName + selectSQlbefore.ToString());

            ///期初(按日期过滤)
            selectSQlbefore = new StringBuilder();
            // Second opening insert, with every measure set to 0. It covers groups with SYS0911
            // vouchers, or with vouchers dated after the system begin date and before the end of
            // the range. In the summary GROUP BY these rows combine with the first opening rows
            // whenever all grouping columns match, so a group that only moves inside the range
            // still gets an opening row, worth 0.
            selectSQlbefore.AppendFormat(reportSql1.ToString(), new string[] { "0.00 as Period,0 eap_reportrowtype ",
                "0 BeginBaseQuantity,0 BeginSubQuantity,0 BeginAmount,0 BeginPrice,\r\n                    0 ArrivalBaseQuantity,0 ArrivalSubQuantity,0 ArrivalAmount,0 DispatchPrice,\r\n                    0 DispatchBaseQuantity,0 DispatchSubQuantity,0 DispatchAmount,0 DispatchPrice,\r\n\r\n                    0 BaseQuantity,\r\n                    0 SubQuantity,\r\n                    0 Amount,0 Price,'0001-01-01 00:00:00' CreatedTime,'" + ReportDateHelper.GetBeginDate(beginTime) +"' as VoucherDate,",
                    "'" + beginingTitle+ "' VoucherType ,'00000000-0000-0000-0000-000000000000' AS ChangeType,'00000000-0000-0000-0000-000000000000' AS IdUnit,'00000000-0000-0000-0000-000000000000' AS IdBaseunit,null AS RateofExchange",
                    reportSqlResult1.WhereSql, "  and VoucherType.Code not in ( 'SYS0931','SYS0932','SYS0923') and (VoucherType.Code='SYS0911' or (RDDetail.VoucherDate>'" + ReportDateHelper.GetSysBeginDate() + "' and RDDetail.VoucherDate<'"+ReportDateHelper.GetEndDate(endDate) + "')) " + sqlResult.DataAuthSql });

            dbSession = DBSessionFactory.getUserCtrlTranSession();
            dbSession.execute(" INSERT " + tempTableName + selectSQlbefore.ToString());
            ///查询区间内的数据
            //中间部分(按次级会计期间过滤)
            while ((endDate >= current.DEnd ) || (beginTime <= endDate) )
            {
                // The loop runs while either the current period's end or the window start is still
                // within endDate. Example: beginDate falls inside period 3 and endDate inside
                // period 5. Pass one covers beginDate to the end of period 3, pass two all of
                // period 4, and pass three period 5 up to endDate. Period 6 both starts and ends
                // after endDate, so the loop stops.
                DateTime mindDate;
                // mindDate closes the window: the period's end, or endDate when the range stops
                // inside this period.
                if (endDate < current.DEnd)
                {
                    mindDate = endDate;
                }
                else
                {
                    mindDate = current.DEnd;
                }
                // The Period key is the year plus the period number in hundredths: period 7 adds
                // 0.07 and period 11 adds 0.11. Keys of one year therefore sort in period order
                // and stay above the 0.00 opening key. ToString("0.00") keeps two decimals in the
                // quoted literal.
                decimal period = (Convert.ToDecimal(current.IYear + 0.01 * current.IID));

                //本期合计
                selectSQlbefore = new StringBuilder();
                // Period-total rows, type 83, sum arrivals, dispatches and their net per group for
                // vouchers from the start of beginTime to the end of mindDate, skipping type codes
                // that begin with Sys. CreatedTime and VoucherDate are both set to the window end,
                // and the unit columns from {2} match the template's GROUP BY.
                selectSQlbefore.AppendFormat(reportSql1.ToString(), new string[] { " '" + period.ToString("0.00") + "' as Period, 83 eap_reportrowtype ",
                    "0 BeginBaseQuantity,0 BeginSubQuantity,0 BeginAmount,0 BeginPrice,\r\n                    sum(ISNULL(ArrivalBaseQuantity,0)) AS ArrivalBaseQuantity,sum("+SCMHelper.GetReportSubQuantity(QuantityPrecision,"BaseUnit","RDDetail.idbaseunit","ArrivalBaseQuantity","ArrivalSubQuantity")+@")  as  ArrivalSubQuantity,
                    sum(ISNULL(ArrivalAmount,0)) AS ArrivalAmount,
                    0 ArrivalPrice,
                    sum(ISNULL(DispatchBaseQuantity,0)) AS DispatchBaseQuantity,sum("+SCMHelper.GetReportSubQuantity(QuantityPrecision,"BaseUnit","RDDetail.idbaseunit","DispatchBaseQuantity","DispatchSubQuantity")+ @") as  DispatchSubQuantity,
                    sum(ISNULL(DispatchAmount,0)) AS DispatchAmount,
                    0 DispatchPrice,
                    sum(ISNULL(ArrivalBaseQuantity,0) -ISNULL(DispatchBaseQuantity,0))  BaseQuantity,sum("+SCMHelper.GetReportSubQuantity(QuantityPrecision,"BaseUnit","RDDetail.idbaseunit","(ISNULL(ArrivalBaseQuantity,0) -ISNULL(DispatchBaseQuantity,0))","(ISNULL(ArrivalSubQuantity,0) -ISNULL(DispatchSubQuantity,0))")+@")  AS  SubQuantity,
                    sum(ISNULL(ArrivalAmount,0) -ISNULL(DispatchAmount,0)) Amount,0 Price ,'"+ReportDateHelper.GetEndDate(mindDate)+"' CreatedTime,'"+ReportDateHelper.GetEndDate(mindDate)+"' as VoucherDate,",
                    "'" + voucherTypeTitle+ "' VoucherType ,BaseUnit.changetype1 AS ChangeType,ReportSubunitPrice.idunit AS IdUnit,RDDetail.idbaseunit AS IdBaseunit,ReportSubunitPrice.rateofexchange AS RateofExchange ",
                    reportSqlResult1.WhereSql, "and RDDetail.VoucherDate>='" + ReportDateHelper.GetBeginDate(beginTime) + "' and RDDetail.VoucherDate<='" + ReportDateHelper.GetEndDate(mindDate) + "' and VoucherType.Code not like 'Sys%' " + sqlResult.DataAuthSql });

                //追加日期分支的单据
                selectSQlbefore1 = new StringBuilder();
                // Detail rows, type 10, come from the ungrouped template, one per voucher line,
                // with the detail where text and the same window. They also skip Sys codes and the
                // PeriodStartOfStock voucher type, and they require a date on or after the system
                // begin date. Their BaseQuantity, SubQuantity and Amount are 0.
                selectSQlbefore1.AppendFormat(reportSql.ToString(), new string[] { " '"+period.ToString("0.00")+@"' as Period, 10 eap_reportrowtype ",
                    @"0 BeginBaseQuantity,0 BeginSubQuantity,0 BeginAmount,0 BeginPrice,
                    (ISNULL(ArrivalBaseQuantity,0)) ArrivalBaseQuantity,ISNULL("+SCMHelper.GetReportSubQuantity(QuantityPrecision,"BaseUnit","RDDetail.idbaseunit","ArrivalBaseQuantity","ArrivalSubQuantity")+@",0)  as  ArrivalSubQuantity,
                    (ISNULL(ArrivalAmount,0)) ArrivalAmount,
                    (ISNULL(ArrivalPrice,0))  ArrivalPrice,
                    (ISNULL(DispatchBaseQuantity,0)) DispatchBaseQuantity,ISNULL("+SCMHelper.GetReportSubQuantity(QuantityPrecision,"BaseUnit","RDDetail.idbaseunit","DispatchBaseQuantity","DispatchSubQuantity")+ @",0)  as  DispatchSubQuantity,
                    (ISNULL(DispatchAmount,0)) DispatchAmount,
                    (ISNULL(DispatchPrice,0)) DispatchPrice,
                    0 BaseQuantity,0 SubQuantity,0 Amount,0 Price, RDDetail.CreatedTime as CreatedTime,VoucherDate as VoucherDate,", "VoucherType.Name as VoucherType ,BaseUnit.changetype1 AS ChangeType,ReportSubunitPrice.idunit AS IdUnit,RDDetail.idbaseunit AS IdBaseunit,ReportSubunitPrice.rateofexchange AS RateofExchange ",
                    sqlResult.WhereSql, " and  VoucherType.Code not like 'Sys%' and VoucherType.Code<>'" + BusinessVoucherTypeEnum.ST.PeriodStartOfStock + "' and RDDetail.VoucherDate>='"+ ReportDateHelper.GetSysBeginDate() +"' and RDDetail.VoucherDate>='"+ReportDateHelper.GetBeginDate(beginTime) +"'  and RDDetail.VoucherDate<='" + ReportDateHelper.GetEndDate(mindDate) + "' "+sqlResult.DataAuthSql});

                dbSession = DBSessionFactory.getUserCtrlTranSession();
                // Totals go to the first work table and details to the second; the final union
                // reads each through its own select list.
                dbSession.execute(" INSERT " + tempTableName + selectSQlbefore.ToString());
                dbSession = DBSessionFactory.getUserCtrlTranSession();
                dbSession.execute(" INSERT " + tempTableName1 + selectSQlbefore1.ToString());

                // A null next period ends the loop even when endDate lies beyond the last period
                // returned.
                current = accountInfo.GetNextPeriodInfo(current);
                if (current == null)
                    break;
                beginTime = current.DBegin;
            }

            //临时表统计后的明细数据
            sqlContext.SpecialFields.Clear();
            // Third interpreter pass, which reads detail rows back from the second work table.
            // SpecialFields now map each field to the same-named column, because the work table
            // holds the values under those names and the original joined tables are not part of
            // this query.
            StringBuilder selectSQlbefore3 = new StringBuilder(@"SELECT Period,eap_reportrowtype,");
            sqlContext.SpecialFields.Add("IDRDRecord", "IDRDRecord");
            sqlContext.SpecialFields.Add("VoucherCode", "VoucherCode");
            sqlContext.SpecialFields.Add("SourceVoucherTypeCode", "SourceVoucherTypeCode");
            sqlContext.SpecialFields.Add("VoucherTypeName", "VoucherTypeName");
            sqlContext.SpecialFields.Add("VoucherTypeCode", "VoucherTypeCode");
            sqlContext.SpecialFields.Add("Batch", "Batch");
            sqlContext.SpecialFields.Add("ExpiryDate", "ExpiryDate");
            sqlContext.SpecialFields.Add("ExpiredUnit", "ExpiredUnit");
            sqlContext.SpecialFields.Add("Expired", "Expired");
            sqlContext.SpecialFields.Add("Brand", "Brand");
            sqlContext.SpecialFields.Add("IDDepartment", "IDDepartment");
            sqlContext.SpecialFields.Add("IDWarehouse", "IDWarehouse");
            sqlContext.SpecialFields.Add("BusinessType", "BusinessType");
            sqlContext.SpecialFields.Add("IDBusinessType", "IDBusinessType");
            sqlContext.SpecialFields.Add("IDSourceVoucherType", "IDSourceVoucherType");
            sqlContext.SpecialFields.Add("IDProject", "IDProject");//项目ID
            sqlContext.SpecialFields.Add("DepartmentCode", "DepartmentCode");
            sqlContext.SpecialFields.Add("Department", "Department");
            sqlContext.SpecialFields.Add("ClerkCode", "ClerkCode");
            sqlContext.SpecialFields.Add("Clerk", "Clerk");
            sqlContext.SpecialFields.Add("SourceVoucherType", "SourceVoucherType");
            sqlContext.SpecialFields.Add("SourceVoucherCode", "SourceVoucherCode");
            sqlContext.SpecialFields.Add("Project", "Project");
            sqlContext.SpecialFields.Add("saleOrderCode", "saleOrderCode");
            sqlContext.SpecialFields.Add("SaleOrderID", "SaleOrderID");
            sqlContext.SpecialFields.Add("Memo", "Memo");
            sqlContext.SpecialFields.Add("RDStyle", "RDStyle");
            sqlContext.SpecialFields.Add("marketingOrganID", "marketingOrganID");
            sqlContext.SpecialFields.Add("marketingOrganName", "marketingOrganName");
            sqlContext.SpecialFields.Add("marketingOrganCode", "marketingOrganCode");
            sqlContext.SpecialFields.Add("projectClassID", "projectClassID");
            sqlContext.SpecialFields.Add("projectClassName", "projectClassName");
            sqlContext.SpecialFields.Add("FreeItem0", "FreeItem0");
            sqlContext.SpecialFields.Add("FreeItem1", "FreeItem1");
            sqlContext.SpecialFields.Add("FreeItem2", "FreeItem2");
            sqlContext.SpecialFields.Add("FreeItem3", "FreeItem3");
            sqlContext.SpecialFields.Add("FreeItem4", "FreeItem4");
            sqlContext.SpecialFields.Add("FreeItem5", "FreeItem5");
            sqlContext.SpecialFields.Add("FreeItem6", "FreeItem6");
            sqlContext.SpecialFields.Add("FreeItem7", "FreeItem7");
            sqlContext.SpecialFields.Add("FreeItem8", "FreeItem8");
            sqlContext.SpecialFields.Add("FreeItem9", "FreeItem9");
            sqlContext.SpecialFields.Add("pubuserdefnvc1", "pubuserdefnvc1");
            sqlContext.SpecialFields.Add("pubuserdefnvc2", "pubuserdefnvc2");
            sqlContext.SpecialFields.Add("pubuserdefnvc3", "pubuserdefnvc3");
            sqlContext.SpecialFields.Add("pubuserdefnvc4", "pubuserdefnvc4");
            sqlContext.SpecialFields.Add("pubuserdefnvc5", "pubuserdefnvc5");
            sqlContext.SpecialFields.Add("pubuserdefnvc6", "pubuserdefnvc6");
            sqlContext.SpecialFields.Add("pubuserdefdecm1", "pubuserdefdecm1");
            sqlContext.SpecialFields.Add("pubuserdefdecm2", "pubuserdefdecm2");
            sqlContext.SpecialFields.Add("pubuserdefdecm3", "pubuserdefdecm3");
            sqlContext.SpecialFields.Add("pubuserdefdecm4", "pubuserdefdecm4");
            sqlContext.SpecialFields.Add("pubuserdefdecm5", "pubuserdefdecm5");
            sqlContext.SpecialFields.Add("pubuserdefdecm6", "pubuserdefdecm6");
            sqlContext.SpecialFields.Add("bodypubuserdefnvc1", "bodypubuserdefnvc1");
            sqlContext.SpecialFields.Add("bodypubuserdefnvc2", "bodypubuserdefnvc2");
            sqlContext.SpecialFields.Add("bodypubuserdefnvc3", "bodypubuserdefnvc3");
            sqlContext.SpecialFields.Add("bodypubuserdefnvc4", "bodypubuserdefnvc4");
            sqlContext.SpecialFields.Add("bodypubuserdefdecm1", "bodypubuserdefdecm1");
            sqlContext.SpecialFields.Add("bodypubuserdefdecm2", "bodypubuserdefdecm2");
            sqlContext.SpecialFields.Add("bodypubuserdefdecm3", "bodypubuserdefdecm3");
            sqlContext.SpecialFields.Add("bodypubuserdefdecm4", "bodypubuserdefdecm4");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc1", "Inventorypriuserdefnvc1");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc2", "Inventorypriuserdefnvc2");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc3", "Inventorypriuserdefnvc3");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc4", "Inventorypriuserdefnvc4");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc5", "Inventorypriuserdefnvc5");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm1", "Inventorypriuserdefdecm1");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm2", "Inventorypriuserdefdecm2");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm3", "Inventorypriuserdefdecm3");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm4", "Inventorypriuserdefdecm4");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm5", "Inventorypriuserdefdecm5");
            sqlContext.SpecialFields.Add("InventoryBarCode", "InventoryBarCode");

            sqlContext.NoShowFields.Add("VoucherType");
            sqlContext.NoShowFields.Add("ArrivalBaseQuantity");
            sqlContext.NoShowFields.Add("ArrivalPrice");
            sqlContext.NoShowFields.Add("ArrivalAmount");
            sqlContext.NoShowFields.Add("ArrivalSubQuantity");
            sqlContext.NoShowFields.Add("DispatchBaseQuantity");
            sqlContext.NoShowFields.Add("DispatchPrice");
            sqlContext.NoShowFields.Add("DispatchAmount");
            sqlContext.NoShowFields.Add("DispatchSubQuantity");
            sqlContext.NoShowFields.Add("BaseQuantity");
            sqlContext.NoShowFields.Add("Period");
            sqlContext.NoShowFields.Add("Amount");
            sqlContext.NoShowFields.Add("BeginBaseQuantity");
            sqlContext.NoShowFields.Add("BeginPrice");
            sqlContext.NoShowFields.Add("BeginAmount");
            sqlContext.NoShowFields.Add("BeginSubQuantity");
            sqlContext.NoShowFields.Add("Price");
            sqlContext.NoShowFields.Add("SubQuantity");
            sqlContext.NoShowFields.Add("IDInventory");
            sqlContext.NoShowFields.Add("IDPartner");
            sqlContext.NoShowFields.Add("PartnerCode");
            sqlContext.NoShowFields.Add("Partner");

            // Third-pass result, built from the pass-through SpecialFields set above.
            ReportSqlResult reportSqlResult3 = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(sqlContext);
            if (sqlContext.ReportSearchType == ReportSearchType.Source && sqlContext.QueryString["SourceReportName"] == "ST_CurrentStockRpt")
            {
                reportSqlResult3.WhereSql = " where 1=1 $_WhereSqlForFilter$ ";
                reportSqlResult3.WhereSql.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext));
            }

            // Table-qualified partner-class and inventory-class references in the interpreted list
            // are rewritten to bare column names, because this select reads a work table with none
            // of those joins.
            if (reportSqlResult3.SelectSql.Contains("PartnerClass.Code"))
            {
                reportSqlResult3.SelectSql = reportSqlResult3.SelectSql.Replace("PartnerClass.Code", " PartnerClassCode");
            }
            if (reportSqlResult3.SelectSql.Contains("PartnerClass.Name"))
            {
                reportSqlResult3.SelectSql = reportSqlResult3.SelectSql.Replace("PartnerClass.Name", " PartnerClass");
            }
            if (reportSqlResult3.SelectSql.Contains("InventoryClass.Name"))
            {
                reportSqlResult3.SelectSql = reportSqlResult3.SelectSql.Replace("InventoryClass.Name", " InventoryClass");
            }
            if (reportSqlResult3.SelectSql.Contains("InventoryClass.Code"))
            {
                reportSqlResult3.SelectSql = reportSqlResult3.SelectSql.Replace("InventoryClass.Code", " InventoryClassCode");
            }

            // Detail rows keep their own arrival and dispatch values and report 0 balances. The
            // sub-quantity expressions still name unit columns by table; those names are rewritten
            // to work-table columns further down.
            selectSQlbefore3.Append("0 BeginBaseQuantity,0 BeginSubQuantity,0 BeginAmount,0 BeginPrice,\r\n                    (ISNULL(ArrivalBaseQuantity,0)) ArrivalBaseQuantity,ISNULL(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDDetail.idbaseunit", "ArrivalBaseQuantity", "ArrivalSubQuantity") + @",0)  as  ArrivalSubQuantity,
                    (ISNULL(ArrivalAmount,0)) ArrivalAmount,
                    (ISNULL(ArrivalPrice,0))  ArrivalPrice,
                    (ISNULL(DispatchBaseQuantity,0)) DispatchBaseQuantity,ISNULL(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDDetail.idbaseunit", "DispatchBaseQuantity", "DispatchSubQuantity") + @",0)  as  DispatchSubQuantity,
                    (ISNULL(DispatchAmount,0)) DispatchAmount,
                    (ISNULL(DispatchPrice,0)) DispatchPrice,
                    0 BaseQuantity,0 SubQuantity,0 Amount,0 Price, CreatedTime as CreatedTime,VoucherDate as VoucherDate,");
            // The interpreted list is followed by the id, partner and VoucherType columns, so this
            // select and the summary select end with the same columns for the union.
            selectSQlbefore3.Append(reportSqlResult3.SelectSql + ",IDInventory as IDInventory,IDWarehouse as IDWarehouse,IDPartner as IDPartner,Partner as Partner,PartnerCode as PartnerCode,VoucherType as VoucherType ");

            // Reads the detail work table under the RDDetail alias, so expressions written against
            // RDDetail still resolve.
            selectSQlbefore3.Append(" from " + tempTableName1 + " as  RDDetail where 1=1");

            ///期初查询)
            sqlContext.SpecialFields.Clear();
            // Fourth pass, for the summary select over the first work table. Most descriptive
            // fields become null or empty because opening and total rows were written with
            // literals for them, while the fields kept as columns become grouping columns below.
            StringBuilder selectSQlbefore4 = new StringBuilder(@"SELECT Period,eap_reportrowtype,");
            sqlContext.SpecialFields.Add("IDRDRecord", "IDRDRecord");
            sqlContext.SpecialFields.Add("VoucherCode", "VoucherCode");
            sqlContext.SpecialFields.Add("SourceVoucherTypeCode", "SourceVoucherTypeCode");
            sqlContext.SpecialFields.Add("VoucherTypeName", "VoucherTypeName");
            sqlContext.SpecialFields.Add("VoucherTypeCode", "VoucherTypeCode");
            sqlContext.SpecialFields.Add("Batch", "null");
            sqlContext.SpecialFields.Add("ExpiryDate", "null");
            sqlContext.SpecialFields.Add("ProductionDate", "null");
            sqlContext.SpecialFields.Add("ExpiredUnit", "null");
            sqlContext.SpecialFields.Add("Expired", "null");
            sqlContext.SpecialFields.Add("Brand", "Brand");
            sqlContext.SpecialFields.Add("IDDepartment", "IDDepartment");
            sqlContext.SpecialFields.Add("IDWarehouse", "IDWarehouse");
            sqlContext.SpecialFields.Add("BusinessType", "BusinessType");
            sqlContext.SpecialFields.Add("IDBusinessType", "IDBusinessType");
            sqlContext.SpecialFields.Add("IDSourceVoucherType", "IDSourceVoucherType");
            sqlContext.SpecialFields.Add("IDProject", "IDProject");//项目ID
            sqlContext.SpecialFields.Add("DepartmentCode", "null");
            sqlContext.SpecialFields.Add("Department", "null");
            sqlContext.SpecialFields.Add("ClerkCode", "null");
            sqlContext.SpecialFields.Add("Clerk", "null");
            sqlContext.SpecialFields.Add("SourceVoucherType", "null");
            sqlContext.SpecialFields.Add("SourceVoucherCode", "null");
            sqlContext.SpecialFields.Add("Project", "null");
            sqlContext.SpecialFields.Add("saleOrderCode", "null");
            sqlContext.SpecialFields.Add("SaleOrderID", "null");
            sqlContext.SpecialFields.Add("Memo", "null");
            sqlContext.SpecialFields.Add("RDStyle", "null");
            sqlContext.SpecialFields.Add("marketingOrganID", "marketingOrganID");
            sqlContext.SpecialFields.Add("marketingOrganName", "marketingOrganName");
            sqlContext.SpecialFields.Add("marketingOrganCode", "marketingOrganCode");
            sqlContext.SpecialFields.Add("projectClassID", "projectClassID");
            sqlContext.SpecialFields.Add("projectClassName", "null");
            sqlContext.SpecialFields.Add("FreeItem0", "''");
            sqlContext.SpecialFields.Add("FreeItem1", "''");
            sqlContext.SpecialFields.Add("FreeItem2", "''");
            sqlContext.SpecialFields.Add("FreeItem3", "''");
            sqlContext.SpecialFields.Add("FreeItem4", "''");
            sqlContext.SpecialFields.Add("FreeItem5", "''");
            sqlContext.SpecialFields.Add("FreeItem6", "''");
            sqlContext.SpecialFields.Add("FreeItem7", "''");
            sqlContext.SpecialFields.Add("FreeItem8", "''");
            sqlContext.SpecialFields.Add("FreeItem9", "''");
            sqlContext.SpecialFields.Add("pubuserdefnvc1", "null");
            sqlContext.SpecialFields.Add("pubuserdefnvc2", "null");
            sqlContext.SpecialFields.Add("pubuserdefnvc3", "null");
            sqlContext.SpecialFields.Add("pubuserdefnvc4", "null");
            sqlContext.SpecialFields.Add("pubuserdefnvc5", "null");
            sqlContext.SpecialFields.Add("pubuserdefnvc6", "null");
            sqlContext.SpecialFields.Add("pubuserdefdecm1", "null");
            sqlContext.SpecialFields.Add("pubuserdefdecm2", "null");
            sqlContext.SpecialFields.Add("pubuserdefdecm3", "null");
            sqlContext.SpecialFields.Add("pubuserdefdecm4", "null");
            sqlContext.SpecialFields.Add("pubuserdefdecm5", "null");
            sqlContext.SpecialFields.Add("pubuserdefdecm6", "null");
            sqlContext.SpecialFields.Add("bodypubuserdefnvc1", "null");
            sqlContext.SpecialFields.Add("bodypubuserdefnvc2", "null");
            sqlContext.SpecialFields.Add("bodypubuserdefnvc3", "null");
            sqlContext.SpecialFields.Add("bodypubuserdefnvc4", "null");
            sqlContext.SpecialFields.Add("bodypubuserdefdecm1", "null");
            sqlContext.SpecialFields.Add("bodypubuserdefdecm2", "null");
            sqlContext.SpecialFields.Add("bodypubuserdefdecm3", "null");
            sqlContext.SpecialFields.Add("bodypubuserdefdecm4", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc1", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc2", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc3", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc4", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefnvc5", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm1", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm2", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm3", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm4", "null");
            sqlContext.SpecialFields.Add("Inventorypriuserdefdecm5", "null");
            // InventoryBarCode stays table-qualified here; the GROUP BY adds
            // RDDetail.InventoryBarCode to match when it is selected.
            sqlContext.SpecialFields.Add("InventoryBarCode", "RDDetail.InventoryBarCode");

            sqlContext.NoShowFields.Add("VoucherType");
            sqlContext.NoShowFields.Add("ArrivalBaseQuantity");
            sqlContext.NoShowFields.Add("ArrivalPrice");
            sqlContext.NoShowFields.Add("ArrivalAmount");
            sqlContext.NoShowFields.Add("ArrivalSubQuantity");
            sqlContext.NoShowFields.Add("DispatchBaseQuantity");
            sqlContext.NoShowFields.Add("DispatchPrice");
            sqlContext.NoShowFields.Add("DispatchAmount");
            sqlContext.NoShowFields.Add("DispatchSubQuantity");
            sqlContext.NoShowFields.Add("BaseQuantity");
            sqlContext.NoShowFields.Add("Period");
            sqlContext.NoShowFields.Add("Amount");
            sqlContext.NoShowFields.Add("BeginBaseQuantity");
            sqlContext.NoShowFields.Add("BeginPrice");
            sqlContext.NoShowFields.Add("BeginAmount");
            sqlContext.NoShowFields.Add("BeginSubQuantity");
            sqlContext.NoShowFields.Add("Price");
            sqlContext.NoShowFields.Add("SubQuantity");
            sqlContext.NoShowFields.Add("IDInventory");
            sqlContext.NoShowFields.Add("IDPartner");
            sqlContext.NoShowFields.Add("PartnerCode");
            sqlContext.NoShowFields.Add("Partner");

            ReportSqlResult reportSqlResult4 = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(sqlContext);
            if (sqlContext.ReportSearchType == ReportSearchType.Source && sqlContext.QueryString["SourceReportName"] == "ST_CurrentStockRpt")
            {
                reportSqlResult4.WhereSql = " where 1=1 ";
                reportSqlResult4.WhereSql.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext));
            }

            // Summary measures are summed per group, so the two opening inserts and the period
            // totals collapse into one row per group and period. Every price written to the first
            // work table is 0, so max returns 0. VoucherDate is output as null even though it is
            // part of the grouping.
            string sql = "sum(BeginBaseQuantity) as BeginBaseQuantity,sum(BeginSubQuantity) as BeginSubQuantity,sum(BeginAmount) as BeginAmount,max(BeginPrice) as BeginPrice,sum(ArrivalBaseQuantity) as ArrivalBaseQuantity,sum(ArrivalSubQuantity) as ArrivalSubQuantity,sum(ArrivalAmount) as ArrivalAmount,max(ArrivalPrice) as rrivalPrice,sum(DispatchBaseQuantity) as DispatchBaseQuantity,sum(DispatchSubQuantity) as DispatchSubQuantity "
            + ",sum(DispatchAmount) as DispatchAmount,max(DispatchPrice) as DispatchPrice,sum(BaseQuantity) as BaseQuantity,sum(SubQuantity) as SubQuantity,sum(Amount) as Amount,max(Price) as Price,CreatedTime as CreatedTime,null as VoucherDate,";
            selectSQlbefore4.Append(sql);
            // In summary rows, the ids are constant empty GUIDs placed in the same positions as
            // the detail select's id columns.
            selectSQlbefore4.Append(reportSqlResult4.SelectSql + ",'00000000-0000-0000-0000-000000000000' as IDInventory,'00000000-0000-0000-0000-000000000000' as IDWarehouse,'00000000-0000-0000-0000-000000000000' as IDPartner,'' as Partner,'' PartnerCode,VoucherType as VoucherType ");

            GroupColumnInfo info;
            bool isSumBatch = false;
            // Batch and warehouse join the summary grouping only when the user's group settings
            // for them request sums through GroupSum.
            info = sqlContext.GroupColInfoCollection.GetGroupInfo("RDDetail.Batch");
            if (info != null)
            {
                isSumBatch = info.GroupSum;
            }

            bool isSumWarehouse = false;
            info = sqlContext.GroupColInfoCollection.GetGroupInfo("IDWarehouse");
            if (info != null)
            {
                isSumWarehouse = info.GroupSum;
            }

            bool isSumProject = false;
            info = sqlContext.GroupColInfoCollection.GetGroupInfo("RDDetail.IDProject");
            if (info != null)
            {
                // For project, only the presence of a group entry is checked; its GroupSum value
                // is not read.
                isSumProject = true;
            }

            //管理类
            reportSqlResult4.GroupBySql = " group by Period,eap_reportrowtype," + sqlResult.GroupBySql;
            // The GROUP BY starts with Period, the row type and the base group text. Every column
            // added below ends with a comma, and CreatedTime,VoucherDate closes the list, so
            // sqlResult.GroupBySql must be empty or end with a comma.
            if (isSumBatch)
            {
                reportSqlResult4.GroupBySql += "Batch,";
            }
            if (isSumWarehouse)
            {
                reportSqlResult4.GroupBySql += "WarehouseCode,Warehouse,IDWarehouse,";
            }
            if (isSumProject)
            {
                reportSqlResult4.GroupBySql += "IDProject,Project,";
            }
            if (reportSqlResult4.SelectSql.Contains("marketingOrganID"))
            {
                reportSqlResult4.GroupBySql += "marketingOrganID,";
            }
            if (reportSqlResult4.SelectSql.Contains("marketingOrganCode"))
            {
                reportSqlResult4.GroupBySql += "marketingOrganCode,";
            }
            if (reportSqlResult4.SelectSql.Contains("marketingOrganName"))
            {
                reportSqlResult4.GroupBySql += "marketingOrganName,";
            }
            // Each check looks for a field in the fourth pass's select list and groups by it when
            // it is present, so non-aggregated columns coming from the interpreted list get a
            // matching GROUP BY entry.
            if (reportSqlResult4.SelectSql.Contains("Brand"))
            {
                reportSqlResult4.GroupBySql += "Brand,";
            }
            if (reportSqlResult4.SelectSql.Contains("VoucherType"))
            {
                reportSqlResult4.GroupBySql += "VoucherType,";
            }
            if (reportSqlResult4.SelectSql.Contains("VoucherTypeCode"))
            {
                reportSqlResult4.GroupBySql += "VoucherTypeCode,";
            }
            // Matching the whole "VoucherCode as VoucherCode" text keeps SourceVoucherCode from
            // triggering this entry; the inventory code and name checks below use the same form.
            if (reportSqlResult4.SelectSql.Contains("VoucherCode as VoucherCode"))
            {
                reportSqlResult4.GroupBySql += "VoucherCode,";
            }
            if (reportSqlResult4.SelectSql.Contains("InventoryCode as InventoryCode"))
            {
                reportSqlResult4.GroupBySql += "InventoryCode,";
            }
            if (reportSqlResult4.SelectSql.Contains("Inventory as Inventory"))
            {
                reportSqlResult4.GroupBySql += "Inventory,";
            }
            if (reportSqlResult4.SelectSql.Contains("IDRDRecord"))
            {
                reportSqlResult4.GroupBySql += "IDRDRecord,";
            }
            if (reportSqlResult4.SelectSql.Contains("as BusinessType"))
            {
                reportSqlResult4.GroupBySql += "BusinessType,";
            }
            if (reportSqlResult4.SelectSql.Contains("IDBusinessType"))
            {
                reportSqlResult4.GroupBySql += "IDBusinessType,";
            }
            //主表部门
            if (reportSqlResult4.SelectSql.Contains("IDDepartment "))
            {
                // The trailing space in the searched text separates a name from longer names that
                // start with it, such as IDPartner from IDPartnerClass or IDInventory from
                // IDInventoryClass.
                reportSqlResult4.GroupBySql += "IDDepartment,";
            }
            //主表业务员
            if (reportSqlResult4.SelectSql.Contains("IDClerk "))
            {
                reportSqlResult4.GroupBySql += "IDClerk,";
            }
            //主表往来单位类别
            if (reportSqlResult4.SelectSql.Contains("IDPartnerClass "))
            {
                reportSqlResult4.GroupBySql += "IDPartnerClass,";
            }
            //主表往来单位
            if (reportSqlResult4.SelectSql.Contains("IDPartner "))
            {
                reportSqlResult4.GroupBySql += "IDPartner,";
            }
            if (reportSqlResult4.SelectSql.Contains("as Partner "))
            {
                reportSqlResult4.GroupBySql += "Partner,";
            }
            if (reportSqlResult4.SelectSql.Contains("IDSourceVoucherType "))
            {
                reportSqlResult4.GroupBySql += "IDSourceVoucherType,";
            }
            if (reportSqlResult4.SelectSql.Contains("IDWarehouse "))
            {
                reportSqlResult4.GroupBySql += "IDWarehouse,";
            }
            if (reportSqlResult4.SelectSql.Contains("IDProject "))
            {
                reportSqlResult4.GroupBySql += "IDProject,";
            }
            if (reportSqlResult4.SelectSql.Contains("InventoryBarCode"))
            {
                reportSqlResult4.GroupBySql += "RDDetail.InventoryBarCode,";
            }

            if (reportSqlResult4.SelectSql.Contains("PartnerClass.Code"))
            {
                // The rename is applied to selectSQlbefore4, which already contains the
                // interpreted list, and the bare name is added to the grouping; this has to stay
                // after the list is appended.
                selectSQlbefore4 = selectSQlbefore4.Replace("PartnerClass.Code", " PartnerClassCode");
                reportSqlResult4.GroupBySql += "PartnerClassCode,";
            }
            if (reportSqlResult4.SelectSql.Contains("PartnerClass.Name"))
            {
                selectSQlbefore4 = selectSQlbefore4.Replace("PartnerClass.Name", " PartnerClass");
                reportSqlResult4.GroupBySql += "PartnerClass,";
            }
            if (reportSqlResult4.SelectSql.Contains("InventoryClass.Name"))
            {
                selectSQlbefore4 = selectSQlbefore4.Replace("InventoryClass.Name", " InventoryClass");
                reportSqlResult4.GroupBySql += "InventoryClass,";
            }
            if (reportSqlResult4.SelectSql.Contains("InventoryClass.Code"))
            {
                selectSQlbefore4 = selectSQlbefore4.Replace("InventoryClass.Code", " InventoryClassCode");
                reportSqlResult4.GroupBySql += "InventoryClassCode,";
            }
            
            //修正ChangeType返回的列是列名
            selectSQlbefore3 = selectSQlbefore3.Replace("BaseUnit.changetype1", "ChangeType");
            // Unit values from BaseUnit and ReportSubunitPrice exist in the work tables only under
            // the ChangeType, IdUnit, IdBaseunit and RateofExchange columns named in the
            // templates, so both selects are rewritten to use those names.
            selectSQlbefore3 = selectSQlbefore3.Replace("ReportSubunitPrice.idunit", "IdUnit");
            selectSQlbefore3 = selectSQlbefore3.Replace("RDDetail.idbaseunit", "IdBaseunit");
            selectSQlbefore3 = selectSQlbefore3.Replace("ReportSubunitPrice.rateofexchange", "RateofExchange");
            selectSQlbefore4 = selectSQlbefore4.Replace("BaseUnit.changetype1", "ChangeType");
            selectSQlbefore4 = selectSQlbefore4.Replace("ReportSubunitPrice.idunit", "IdUnit");
            selectSQlbefore4 = selectSQlbefore4.Replace("RDDetail.idbaseunit", "IdBaseunit");
            selectSQlbefore4 = selectSQlbefore4.Replace("ReportSubunitPrice.rateofexchange", "RateofExchange");

            if (reportSqlResult4.SelectSql.Contains("projectClassID "))
            {
                reportSqlResult4.GroupBySql += "projectClassID,";
            }

            if (reportSqlResult4.SelectSql.Contains("IDInventoryClass "))
            {
                reportSqlResult4.GroupBySql += "IDInventoryClass,";
            }

            if (reportSqlResult4.SelectSql.Contains("IDInventory "))
            {
                reportSqlResult4.GroupBySql += "IDInventory,";
            }


            // CreatedTime and VoucherDate end the list and absorb the trailing comma left by the
            // last column added.
            reportSqlResult4.GroupBySql += " CreatedTime,VoucherDate ";

            selectSQlbefore4.Append(" from " + tempTableName + " as RDDetail");
            // Permission SQL written against RDRecord_b or RDRecord is re-aliased to RDDetail.
            // RDRecord_b has to be replaced first; otherwise it would become RDDetail_b.
            string DataAuthSql = sqlResult.DataAuthSql.Replace("RDRecord_b", "RDDetail");
            DataAuthSql = DataAuthSql.Replace("RDRecord", "RDDetail");
            // Only permission conditions filter the summary rows here; the other filters were
            // applied when the work table was filled.
            selectSQlbefore4.Append(" where 1=1 "+DataAuthSql);
            selectSQlbefore4.Append(reportSqlResult4.GroupBySql);

            dbSession = DBSessionFactory.getUserCtrlTranSession();

            // Drops the final report table if it exists, so SELECT INTO can create it again.
            dbSession.execute(" if exists (select name from sysobjects where id = object_id(N'" + sqlContext.DbTempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)"
                + "begin truncate table " + sqlContext.DbTempTableName
                + "; drop table " + sqlContext.DbTempTableName + " end");

            dbSession = DBSessionFactory.getUserCtrlTranSession();
            // Creates the final table from both selects joined by UNION ALL, adding rowIndex as an
            // identity column starting at 1 and ordering by GetOrderBY.
            dbSession.execute(" select rowIndex=Identity(int,1,1),* into " + sqlContext.DbTempTableName + " from (" + selectSQlbefore3.ToString() + " union all " + selectSQlbefore4.ToString() + ") XRDDetail order by " + GetOrderBY());

            // The report rows are already stored in DbTempTableName, and the method returns a
            // constant query.
            return "select 1";
        }

        /// <summary>
        /// Always orders by Period and then row type, so opening rows come first and, within a
        /// period, detail rows (10) precede total rows (83). When any sort column is set,
        /// VoucherDate (if requested), CreatedTime and VoucherCode (if requested) follow in that
        /// order; only the dictionary keys are read. Example: a dictionary holding only VoucherCode
        /// gives "Period,eap_reportrowtype asc ,CreatedTime asc,VoucherCode asc".
        /// </summary>
        private string GetOrderBY()
        {
            string strOrderBy = "Period,eap_reportrowtype asc ";

            if (sqlContext.SortColumnDict != null && sqlContext.SortColumnDict.Count > 0)
            {
                string strVoucherDate = "";
                string strVoucherCode = "";
                foreach (var item in sqlContext.SortColumnDict)
                {
                    if (item.Key == "VoucherDate")
                        strVoucherDate = ",VoucherDate asc";
                    if (item.Key == "VoucherCode")
                        strVoucherCode = ",VoucherCode asc";
                }
                strOrderBy = strOrderBy + strVoucherDate + ",CreatedTime asc" + strVoucherCode;
            }
            return strOrderBy;
        }

        /// <summary>
        /// Left empty because GetReportSql already creates and fills the report table.
        /// </summary>
        protected override void CreateDataBaseTableByReportSql(string reportSql)
        {

        }

        /// <summary>
        /// Maps permission DTO names to RDDetail columns for the permission SQL. The department,
        /// clerk, partner and project columns listed here are the ones whose null tests
        /// GetReportSql widens.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["DepartmentDTO"] = "RDDetail.iddepartment";
            dic["PersonDTO"] = "RDDetail.idclerk";
            dic["WarehouseDTO"] = "RDDetail.idwarehouse";
            dic["PartnerDTO"] = "RDDetail.idpartner";
            dic["InventoryDTO"] = "RDDetail.idinventory";
            dic["ProjectDTO"] = "RDDetail.IDProject";
            return dic;
        }

        /// <summary>
        /// For each filter-pane key, builds a SELECT DISTINCT of id and display text for warehouse,
        /// inventory or batch over the report's joins, limited to vouchers dated up to the end
        /// date. In source mode the end date is today at 23:59:59 and ids come from the query
        /// string. Otherwise the end date comes from the search plan, and the interpreter's where
        /// text is used. The dictionary is keyed by the filter names exactly as given.
        /// </summary>
        protected override System.Collections.Generic.Dictionary<string, string> GetFilterSqlDic(Ufida.T.BAP.Base.Report.FilterContext filterContext, ReportSqlResult sqlResult)
        {
            string strDimSql = "";
            string whereSQL = "";
            Dictionary<string, string> dicFilterSql = new Dictionary<string, string>();
            bool source = false;
            if (sqlContext.ReportSearchType == ReportSearchType.Source)
            {
                source = true;
            }
            priceMode = GetPriceMode();
            //时间(SearchPlan)
            GetBeginDate(sqlContext.SearchPlanInfo.SearchPlanItems);
            DateTime endDate;
            if (source)
            {
                endDate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd 23:59:59"));
            }
            else
            {
                endDate = GetEndDate(sqlContext.SearchPlanInfo.SearchPlanItems);//期间
            }
            whereSQL += " and RDDetail.VoucherDate<='" + ReportDateHelper.GetEndDate(endDate) + "'";

            // Disabled-inventory and expiry conditions also limit the option lists.
            whereSQL = AddFilterOpe(whereSQL);

            int count = 0;
            // whereSQL is shared across keys and only grows, so a condition added while handling
            // one key also limits the lists built for every later key.
            foreach (string key in filterContext.FilterInfo.Keys)
            {
                //仓库(FilterInfo)
                if (key.ToLower().Equals("warehouse"))
                {
                    // Warehouse options show code and name joined by a space; the Warehouse join
                    // is added only when the interpreter has not already joined that alias.
                    strDimSql = "select distinct warehouse.id as id,(warehouse.code+' '+warehouse.name) as value ";
                    strDimSql += sqlResult.JoinSql;
                    if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Warehouse"))
                        strDimSql += " left join aa_Warehouse Warehouse on Warehouse.id=RDDetail.IDWarehouse ";

                    if (source)
                    {
                        // In source mode, the warehouse list is narrowed to the warehouse passed
                        // in the query string, with quotes doubled by EscapeSqlValue.
                        whereSQL += " and RDDetail.IDwarehouse = '" + EscapeSqlValue(sqlContext.QueryString["IDwarehouse"]) + "'";
                    }
                }

                //货品(FilterInfo)
                if (key.ToLower().Equals("inventory"))
                {
                    strDimSql = "select distinct inventory.id as id,(inventory.code+' '+inventory.name+' '+ isnull(inventory.shorthand,'')) as value ";
                    strDimSql += sqlResult.JoinSql;
                    if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Inventory"))
                        strDimSql += " left join aa_Inventory Inventory on Inventory.id=RDDetail.IDInventory  ";
                    // When the user is currently filtering by warehouse, the inventory list is
                    // limited to that warehouse: the query-string id in source mode, otherwise
                    // CurFilterValue when it is set.
                    if (filterContext.CurFilterName == "Warehouse" && count == 0)
                    {
                        if (source)
                        {
                            whereSQL += " and RDDetail.IDwarehouse = '" + EscapeSqlValue(sqlContext.QueryString["IDwarehouse"]) + "'";
                        }
                        else if (filterContext.CurFilterValue != null)
                        {
                            whereSQL += " and RDDetail.IDwarehouse = '" + EscapeSqlValue(filterContext.CurFilterValue.ToString()) + "'";
                        }
                    }

                    if (source)
                    {
                        //来源页面联查货品
                        whereSQL += " and RDDetail.IDInventory = '" + EscapeSqlValue(sqlContext.QueryString["IDInventory"]) + "'";
                    }
                }

                //批次(FilterInfo)
                if (key.ToLower().Equals("batch"))
                {
                    //批次直接取自明细表
                    strDimSql = "select distinct RDDetail.Batch as id, RDDetail.Batch as value ";
                    strDimSql += sqlResult.JoinSql;
                    // Batch values come straight from the detail rows. In source mode the Batch
                    // query-string entry must exist, because its Length is read, and a non-empty
                    // value limits the list to that batch.
                    if (source && sqlContext.QueryString["Batch"].Length > 0)
                    {
                        whereSQL += " and RDDetail.Batch = '" + EscapeSqlValue(sqlContext.QueryString["Batch"]) + "'";
                    }
                }

                if (source)
                {
                    // In source mode, the query uses only this method's conditions plus the
                    // permission SQL. Warehouse lists also drop rows without a warehouse and are
                    // sorted by code and name; inventory lists are sorted by code, name and
                    // shorthand.
                    dicFilterSql[key] = strDimSql + " where 1=1 " + whereSQL + sqlResult.DataAuthSql + (key.ToLower().Equals("warehouse") ? " and RDDetail.IDwarehouse is not null  order by (warehouse.code+' '+warehouse.name) asc " : "") + (key.ToLower().Equals("inventory") ? "  order by (inventory.code+' '+inventory.name+' '+ isnull(inventory.shorthand,'')) asc " : "");
                }
                else
                {
                    // Otherwise the interpreter's where text is used with its filter marker
                    // blanked, so the option lists are not narrowed by the filter pane's own
                    // selections.
                    dicFilterSql[key] = strDimSql + sqlResult.WhereSql.Replace("$_WhereSqlForFilter$", " ") + whereSQL + sqlResult.DataAuthSql + (key.ToLower().Equals("warehouse") ? " and RDDetail.IDwarehouse is not null  order by (warehouse.code+' '+warehouse.name) asc " : "") + (key.ToLower().Equals("inventory") ? "  order by (inventory.code+' '+inventory.name+' '+ isnull(inventory.shorthand,'')) asc " : "");
                }
            }
            return dicFilterSql;
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal: a'b becomes a''b.
        /// Null comes back as null, which string concatenation turns into empty text.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns extra AND conditions for the report's filter marker. For a link from
        /// ST_CurrentStockRpt, it fixes inventory, warehouse and optionally batch from the query
        /// string. For a filter-pane search, it uses the first value of each warehouse, inventory
        /// or batch table. In every other case it returns an empty string.
        /// </summary>
        private string GetQueryContextWhereSQL(FilterContext filterContext)
        {
            string whereSql = "";
            priceMode = GetPriceMode();
            //外部查询
            if (sqlContext.ReportSearchType == ReportSearchType.Source)
            {
                // The query string must carry IDInventory, IDWarehouse and Batch; Batch is read
                // through Length, so its entry has to be present, and an empty Batch adds no
                // condition.
                if (sqlContext.QueryString["SourceReportName"] == "ST_CurrentStockRpt")
                {
                    whereSql += " and RDDetail.IDInventory='" + EscapeSqlValue(sqlContext.QueryString["IDInventory"]) + "'";
                    whereSql += " and RDDetail.IDWarehouse='" + EscapeSqlValue(sqlContext.QueryString["IDWarehouse"]) + "'";
                    //批号
                    whereSql += sqlContext.QueryString["Batch"].Length > 0 ? " and RDDetail.Batch='" + EscapeSqlValue(sqlContext.QueryString["Batch"]) + "'" : "";
                }
            }
            else if (queryContext.FilterContext != null && queryContext.FilterContext.IsFilterSearch)
            {
                //自身查询
                DataTable filter;
                foreach (var dimName in filterContext.FilterInfo.Keys)
                {
                    filter = filterContext.FilterInfo[dimName];
                    // A dimension counts only when its table has a row whose first value is not
                    // DBNull. Only that first row is used, so a selection with several rows
                    // filters by its first value alone.
                    if (filter != null && filter.Rows.Count != 0 && !DBNull.Value.Equals(filter.Rows[0].ItemArray[0]))
                    {
                        //存货
                        if (dimName.ToLower().Equals("inventory") && filter.Rows.Count > 0)
                        {
                            whereSql += " and RDDetail.IDInventory='" + EscapeSqlValue(filter.Rows[0].ItemArray[0].ToString()) + "'";
                        }
                        //仓库
                        if (dimName.ToLower().Equals("warehouse") && filter.Rows.Count > 0)
                        {
                            whereSql += " and RDDetail.IDWarehouse='" + EscapeSqlValue(filter.Rows[0].ItemArray[0].ToString()) + "'";
                        }
                        //批次
                        if (dimName.ToLower().Equals("batch") && filter.Rows.Count > 0)
                        {
                            whereSql += " and RDDetail.Batch='" + EscapeSqlValue(filter.Rows[0].ItemArray[0].ToString()) + "'";
                        }
                    }
                }
            }
            return whereSql;
        }

        /// <summary>
        /// 3.初始化查询上下文，用于高级查询
        /// </summary>
        /// <param name="ctxInfo">查询分析服务上下文消息</param>
        /// <returns></returns>
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext ctxInfo)
        {
            // Creates the shared sqlContext that every other member of this class reads.
            sqlContext = new DetailReportSqlContextBuilder(ctxInfo).GenerateReportSqlContext();
            // Both the join mapping and the permission mapping come from builders defined in this
            // class.
            sqlContext.FieldsAndLeftTablesMappingInfo = GetRDSRunningAccountLeftJoinDictionary();
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            // SubUnit reads the ReportSubunitName alias, which GetReportSql joins through the
            // idUnit column.
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            sqlContext.IsCustomizeOrder = false;
            // Voucher id and code switch to the source voucher when isMergedFlow is 1 or the
            // source voucher type code is ST1031; otherwise the record's own id and code are
            // shown. GetReportSql clears SpecialFields, so these entries only hold until it runs.
            sqlContext.SpecialFields.Add("IDRDRecord", "(case when isMergedFlow=1 or SourceVoucherType.Code='ST1031' then RDDetail.SourceVoucherID else RDDetail.IDRDRecord end)");
            sqlContext.SpecialFields.Add("VoucherCode", "(case when isMergedFlow=1 or SourceVoucherType.Code='ST1031' then  RDDetail.SourceVoucherCode else RDDetail.RDRecordCode end)");
            // For merged-flow lines, the source voucher code is blanked when it equals
            // SourceVoucherCodeByMergedFlow; in every other case the stored code is shown.
            sqlContext.SpecialFields.Add("SourceVoucherCode", "(case when isMergedFlow=1 and (RDDetail.SourceVoucherCodeByMergedFlow=RDDetail.SourceVoucherCode) then null  else RDDetail.sourceVoucherCode end)");
            // The source voucher type name is null for source type ST1031. For merged-flow lines
            // it is looked up through the source detail line: in SA_SaleDelivery_b when the
            // voucher type code is ST1021, and in PU_PurchaseArrival_b when it is ST1001. Other
            // codes match no CASE branch and give null. Lines that are not merged show
            // SourceVoucherType.Name.
            sqlContext.SpecialFields.Add("SourceVoucherType", "(case when SourceVoucherType.Code='ST1031' then null when isMergedFlow=1 then (case VoucherType.Code when 'ST1021' then (select name from SM_VoucherType where id in (select idSourceVoucherType from SA_SaleDelivery_b SA where SA.id=RDDetail.sourceVoucherDetailId)) when 'ST1001' then (select name from SM_VoucherType where id in (select idSourceVoucherType from PU_PurchaseArrival_b pu where pu.id=RDDetail.sourceVoucherDetailId)) end) else SourceVoucherType.Name end)");
            // Same rules as the name above, returning the type code instead.
            sqlContext.SpecialFields.Add("SourceVoucherTypeCode", "(case when SourceVoucherType.Code='ST1031' then null when isMergedFlow=1 then (case VoucherType.Code when 'ST1021' then (select Code from SM_VoucherType where id in (select idSourceVoucherType from SA_SaleDelivery_b SA where SA.id=RDDetail.sourceVoucherDetailId)) when 'ST1001' then (select Code from SM_VoucherType where id in (select idSourceVoucherType from PU_PurchaseArrival_b pu where pu.id=RDDetail.sourceVoucherDetailId)) end) else SourceVoucherType.Code end)");
            sqlContext.SpecialFields.Add("VoucherTypeName", "VoucherType.Name");
            sqlContext.SpecialFields.Add("VoucherTypeCode", "VoucherType.Code");
            sqlContext.SpecialFields.Add("Brand", "Brand.Name");
            sqlContext.SpecialFields.Add("IDDepartment", "RDDetail.IDDepartment");
            sqlContext.SpecialFields.Add("IDWarehouse", "RDDetail.IDWarehouse");
            sqlContext.SpecialFields.Add("SaleOrderCode", "RDDetail.saleOrderCode");
            sqlContext.SpecialFields.Add("SaleOrderID", "RDDetail.SaleOrderID");
            sqlContext.SpecialFields.Add("Memo", "RDDetail.Memo");
            //不显示的字段列表
            sqlContext.NoShowFields.Add("IDInventory");
            sqlContext.NoShowFields.Add("IDPartner");
            sqlContext.NoShowFields.Add("Partner");
            sqlContext.NoShowFields.Add("PartnerCode");
            sqlContext.NoShowFields.Add("VoucherType");
            sqlContext.NoShowFields.Add("ArrivalBaseQuantity");
            sqlContext.NoShowFields.Add("ArrivalPrice");
            sqlContext.NoShowFields.Add("ArrivalAmount");
            sqlContext.NoShowFields.Add("ArrivalSubQuantity");
            sqlContext.NoShowFields.Add("DispatchBaseQuantity");
            sqlContext.NoShowFields.Add("DispatchPrice");
            sqlContext.NoShowFields.Add("DispatchAmount");
            sqlContext.NoShowFields.Add("DispatchSubQuantity");
            sqlContext.NoShowFields.Add("BaseQuantity");
            sqlContext.NoShowFields.Add("Period");
            sqlContext.NoShowFields.Add("Amount");
            sqlContext.NoShowFields.Add("BeginBaseQuantity");
            sqlContext.NoShowFields.Add("BeginPrice");
            sqlContext.NoShowFields.Add("BeginAmount");
            sqlContext.NoShowFields.Add("BeginSubQuantity");
            sqlContext.NoShowFields.Add("Price");
            sqlContext.NoShowFields.Add("SubQuantity");
            sqlContext.NoShowFields.Add("VoucherDate");
            return sqlContext;
        }

        /// <summary>
        /// 4.左连接映射
        /// </summary>
        /// <returns>当前表与表的映射信息</returns>
        public Dictionary<string, Dictionary<string, string>> GetRDSRunningAccountLeftJoinDictionary()
        {
            // Maps each alias the interpreter may need to its table, join keyword, parent alias
            // and ON condition; only RDDetail is reached with from and flagged "true". Inventory,
            // Warehouse, VoucherType and PartnerClass use inner joins, so pulling one of them in
            // drops detail rows that have no match. Brand and InventoryClass refer to the
            // Inventory alias, PartnerClass to Partner, and Project_ProjectClass to Project.
            Dictionary<string, Dictionary<string, string>> fieldsAndLeftTableMappingInfo = new Dictionary<string, Dictionary<string, string>>();

            //明细表
            fieldsAndLeftTableMappingInfo["RDDetail"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDDetail", " from ", "", "", "true");
            //业务员
            fieldsAndLeftTableMappingInfo["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join  ", "RDDetail", "RDDetail.idClerk=Clerk.id", "false");
            //收发类别
            fieldsAndLeftTableMappingInfo["RDStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle  ", " left join  ", "RDDetail", "RDDetail.idRDStyle=RDStyle.id", "false");
            //部门
            fieldsAndLeftTableMappingInfo["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join  ", "RDDetail", "RDDetail.iddepartment=Department.id", "false");
            //存货档案
            fieldsAndLeftTableMappingInfo["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join  ", "RDDetail", "RDDetail.idinventory=Inventory.id", "false");
            //品牌
            fieldsAndLeftTableMappingInfo["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37' )   ", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");
            //存货分类
            fieldsAndLeftTableMappingInfo["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join  ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");
            //往来单位
            fieldsAndLeftTableMappingInfo["Partner"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join  ", "RDDetail", "RDDetail.idpartner=Partner.id", "false");
            //往来单位类别
            fieldsAndLeftTableMappingInfo["PartnerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " inner join  ", "Partner", "Partner.idpartnerClass=PartnerClass.id", "false");
            //计量单位
            fieldsAndLeftTableMappingInfo["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join  ", "RDDetail", "RDDetail.idBaseUnit=BaseUnit.id", "false");
            //仓库
            fieldsAndLeftTableMappingInfo["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " inner join  ", "RDDetail", "RDDetail.idwarehouse=Warehouse.id", "false");
            //单据类型
            fieldsAndLeftTableMappingInfo["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join  ", "RDDetail", "RDDetail.idVoucherType= VoucherType.id", "false");
            //来源单据类型
            fieldsAndLeftTableMappingInfo["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join  ", "RDDetail", "RDDetail.IDSourceVoucherType=SourceVoucherType.id", "false");
            //业务类型
            fieldsAndLeftTableMappingInfo["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join  ", "RDDetail", "RDDetail.idBusiType=BusinessType.id", "false");
            //状态
            fieldsAndLeftTableMappingInfo["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join  ", "RDDetail", "RDDetail.VoucherState=State.id", "false");
            //项目档案
            fieldsAndLeftTableMappingInfo["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project", " Left  JOIN ", "RDDetail", "RDDetail.IDProject = Project.id", "false");
            //项目类别
            fieldsAndLeftTableMappingInfo["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
            //组织-批发销售
            fieldsAndLeftTableMappingInfo["RDDetail_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDDetail", "RDDetail.idmarketingOrgan=RDDetail_MarketingOrgan.id", "false");

            return fieldsAndLeftTableMappingInfo;
        }

        /// <summary>
        /// Reads the PriceMode account option of the ST module and returns its value string.
        /// </summary>
        private string GetPriceMode()
        {
            Ufida.T.SM.AccountOption.Interface.IAccountOptionService stAcc = ServiceFactory.getService(typeof(Ufida.T.SM.AccountOption.Interface.IAccountOptionService)) as Ufida.T.SM.AccountOption.Interface.IAccountOptionService;
            Ufida.T.SM.AccountInfo.DTO.AccInformationDTO dto = stAcc.GetAccountInfo("ST", "PriceMode");
            return dto.Value;
        }

        /// <summary>
        /// Adds the sub-unit column chosen in GetReportSql to the result as idSubunit; if
        /// GetReportSql has not run on this instance, the value is null.
        /// </summary>
        protected override ReportQueryResult HandleReportQueryResult(ReportQueryResult result)
        {
            result.UserDefinedInfo = new UserDefinedInfo();
            result.UserDefinedInfo.Add("idSubunit", idUnit);
            return result;
        }

        /// <summary>
        /// Adds the disabled-inventory and expiry filters to a where text. This step runs only when
        /// Inventory.Disabled is in the search plan and the text does not already test it. If its
        /// BeginValue is "1", the item is removed from the shared search plan and nothing is added;
        /// any other value keeps only inventories whose Disabled is 0 or null. Once the item is
        /// removed, later calls skip this step. Expiry conditions are appended on every call.
        /// </summary>
        private string AddFilterOpe(string whereSQL)
        {
            if (sqlContext.SearchPlanItems["Inventory.Disabled"] != null && !whereSQL.Contains("Inventory.Disabled"))
            {
                if (sqlContext.SearchPlanItems["Inventory.Disabled"].BeginValue == "1")//已启用
                {
                    sqlContext.SearchPlanItems.Remove(sqlContext.SearchPlanItems["Inventory.Disabled"]);
                }
                else
                {
                    whereSQL += " and (Inventory.Disabled = 0 or Inventory.Disabled is null) ";
                }
            }
            //批号
            string expiryDateSql = SCMHelper.GetExpiryWhereSql(sqlContext);
            whereSQL += expiryDateSql;
            return whereSQL;
        }

        /// <summary>
        /// Works out the start of the report range. The enable period of stock, when that option is
        /// "1", or otherwise of StdIERP, when that option is "1", supplies the fallback date. A
        /// selected Period takes priority, then a VoucherDate start, then the enable date itself.
        /// </summary>
        private DateTime GetBeginDate(SearchPlanItemCollection info)
        {
            Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo accountInfo = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;
            Ufida.T.EAP.DataStruct.Context.PeriodDTO curFirstPeriodInfo = accountInfo.GetFirstPeriodInfo(); 

            DateTime beginDate;
            Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable functionService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable)) as Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable;
            Ufida.T.EAP.DataStruct.Context.AccountInfoDTO iErpInfor = accountInfo.GetAccountInfo("SM", "StdIERP");
            Ufida.T.EAP.DataStruct.Context.AccountInfoDTO stock_info = accountInfo.GetAccountInfo("SM", "Stock");
            Ufida.T.SM.AccountInfo.DTO.AccInformationDTO info2 = new Ufida.T.SM.AccountInfo.DTO.AccInformationDTO();
            if (stock_info.Value == "1")//启用进销存
            {
                info2 = functionService.GetAccountInfo("SM", "Stock");
            }
            else if (iErpInfor.Value == "1")//启用销售客户服
            {
                info2 = functionService.GetAccountInfo("SM", "StdIERP");
            }

            //检查期间不为空
            if (info["Period"] != null && info["Period"].Selected)
            {
                // Period values may use "-" or "." between year and period number; a value ending
                // in ".3" or "-3" looks up period 3 of that year and starts at its DBegin.
                if (info["Period"].BeginValue != "")
                {
                    string curPeriod = info["Period"].BeginValue;
                    Ufida.T.EAP.DataStruct.Context.PeriodDTO newinfo1 = new Ufida.T.EAP.DataStruct.Context.PeriodDTO();
                    beginDate = DateTime.Parse(info["Period"].BeginValue);
                    if (curPeriod.Contains("-"))
                    {
                        string[] bperiod = curPeriod.Split('-');
                        accountInfo.GetPeriodInfo(Convert.ToInt32(bperiod[0]), Convert.ToInt32(bperiod[1]), ref newinfo1);
                        beginDate = newinfo1.DBegin;
                    }
                    else
                    {
                        string[] bperiod = curPeriod.Split('.');
                        accountInfo.GetPeriodInfo(Convert.ToInt32(bperiod[0]), Convert.ToInt32(bperiod[1]), ref newinfo1);
                        beginDate = newinfo1.DBegin;
                    }
                }
                else
                {
                    // An empty Period start falls back to the first accounting period's BeginDate.
                    beginDate = curFirstPeriodInfo.BeginDate;
                }
            }
            else if (info["VoucherDate"] != null && info["VoucherDate"].BeginValue != "")
            {
                // A VoucherDate start earlier than the enable date is replaced by the enable date
                // with its time of day dropped; for example, a start one month before the enable
                // date yields the enable date at midnight.
                if (Convert.ToDateTime(info["VoucherDate"].BeginValue) < DateTime.Parse(info2.EnablePeriod.BeginDate.ToString("yyyy-MM-dd")))
                {
                    DateTime stockTime = (DateTime)info2.EnablePeriod.BeginDate;
                    beginDate = DateTime.Parse(stockTime.ToString("yyyy-MM-dd"));
                }
                else
                {
                    beginDate = Convert.ToDateTime(info["VoucherDate"].BeginValue);
                }
            }
            else
            {
                // With neither Period nor a VoucherDate start, the enable date is used, with its
                // time of day removed.
                beginDate = DateTime.Parse(((DateTime)info2.EnablePeriod.BeginDate).ToString("yyyy-MM-dd"));
            }
            return beginDate;
        }

        /// <summary>
        /// Works out the end of the report range with the same priority as the start. A selected
        /// Period's end value gives that period's DEnd, and an empty one gives the last period's
        /// EndDate. Failing that, an explicit VoucherDate end is used as given.
        /// </summary>
        private DateTime GetEndDate(SearchPlanItemCollection info)
        {
            Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo accountInfo = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;
            Ufida.T.EAP.DataStruct.Context.PeriodDTO curEndPeriodInfo = accountInfo.GetLastPeriodInfo();

            DateTime endDate;
            //检查期间不为空
            if (info["Period"] != null && info["Period"].Selected)
            {
                if (info["Period"].EndValue != "")
                {
                    string curPeriod = info["Period"].EndValue;
                    Ufida.T.EAP.DataStruct.Context.PeriodDTO newinfo1 = new Ufida.T.EAP.DataStruct.Context.PeriodDTO();
                    if (curPeriod.Contains("-"))
                    {
                        string[] bperiod = curPeriod.Split('-');
                        accountInfo.GetPeriodInfo(Convert.ToInt32(bperiod[0]), Convert.ToInt32(bperiod[1]), ref newinfo1);
                        endDate = newinfo1.DEnd;
                    }
                    else
                    {
                        string[] bperiod = curPeriod.Split('.');
                        accountInfo.GetPeriodInfo(Convert.ToInt32(bperiod[0]), Convert.ToInt32(bperiod[1]), ref newinfo1);
                        endDate = newinfo1.DEnd;
                    }
                }
                else
                {
                    endDate = curEndPeriodInfo.EndDate;
                }
            }
            else if (info["VoucherDate"] != null && info["VoucherDate"].EndValue != "")
            {
                endDate = Convert.ToDateTime(info["VoucherDate"].EndValue);
            }
            else if (info["VoucherDate"] != null && info["VoucherDate"].BeginValue != "")
            {
                // A VoucherDate start without an end runs to the end of the system's last period.
                // GetSysEndPeriod gives a year and period separated by ".", and that period's
                // EndDate is taken at 23:59:59.
                Ufida.T.EAP.DataStruct.Context.PeriodDTO newinfo = new Ufida.T.EAP.DataStruct.Context.PeriodDTO();
                string[] bperiod = ReportDateHelper.GetSysEndPeriod().Split('.');
                accountInfo.GetPeriodInfo(Convert.ToInt32(bperiod[0]), Convert.ToInt32(bperiod[1]), ref newinfo);

                endDate = DateTime.Parse(newinfo.EndDate.ToString("yyyy-MM-dd 23:59:59"));
            }
            else
            {
                // With no Period and no VoucherDate value, the system end date is parsed and used.
                endDate = DateTime.Parse(ReportDateHelper.GetSysEndDate());
            }
            return endDate;
        }
        /// <summary>
        /// For a filtered print with at least one filter entry, header items are loaded for this
        /// report and user and filled from the filtered inventory before the base model is built.
        /// This happens when there are exactly two filter entries or when any entry is keyed
        /// Inventory. Otherwise, and for normal queries, only the base step runs.
        /// </summary>
        protected override void CreateReportModel()
        {
            if (queryContext.PrintContext != null && queryContext.PrintContext.IsFilterPrint && queryContext.FilterContext.FilterInfo != null && queryContext.FilterContext.FilterInfo.Count > 0)
            {

                bool isForFilterPrint = false;
                //如果是来源表格查询的时候值不为空。则不满足修改自定义项。
                if (queryContext.FilterContext.FilterInfo.Count == 2)
                {
                    isForFilterPrint = true;
                }
                else
                {
                    foreach (KeyValuePair<string, DataTable> info in queryContext.FilterContext.FilterInfo)
                    {
                        if (info.Key == "Inventory")
                        {
                            isForFilterPrint = true;
                            break;
                        }
                    }
                }
                if (isForFilterPrint)
                {
                    // The loaded items replace the inherited carriedItems and are then updated in
                    // place by HandleTable_UserDef.
                    IReportCarriedItem userDefinedService = ServiceFactory.getService(typeof(IReportCarriedItem)) as IReportCarriedItem;
                    carriedItems = userDefinedService.GetShowedDefinedCarriedItems(queryContext.ReportName, sqlContext.UserID);
                    carriedItems = HandleTable_UserDef(carriedItems, queryContext.FilterContext.FilterInfo);
                }
            }
            base.CreateReportModel();
        }

        /// <summary>
        /// Fills the Specification, BaseUnit and SubUnit header items from the inventory selected
        /// in the filter, changing the list in place and returning it. Without an Inventory entry
        /// that holds a row, no item changes.
        /// </summary>
        private IList<CarriedItemInfo> HandleTable_UserDef(IList<CarriedItemInfo> userDefs, FilterInfo filterInfo)
        {
            // 固定的货品，需处理比较特别。
            string inventoryId = "";
            InventoryDTO inventory = new InventoryDTO();
            // Once inventoryId is set, the inventory is looked up again after every entry; while
            // the id is still empty, it is set to null. The result therefore reflects the
            // Inventory entry wherever it sits. CreateReportModel passes at least one entry, so
            // the new InventoryDTO created above is always replaced.
            foreach (KeyValuePair<string, DataTable> item in filterInfo)
            {
                if (item.Key == "Inventory" && item.Value.Rows.Count > 0)
                {
                    // The id is read from the id column of the first row of the Inventory table.
                    inventoryId = item.Value.Rows[0]["id"].ToString();
                }
                if (inventoryId != "")
                {
                    inventory = GetInventoryDTOByCode(inventoryId);
                }
                else
                {
                    inventory = null;
                }
            }
            if (inventory != null)
            {
                foreach (CarriedItemInfo item in userDefs)
                {
                    if (item.ItemKey.Equals("Specification"))
                    {
                        if (inventory.Specification != null)
                        {
                            item.ShowedValue = inventory.Specification;
                        }
                        else
                        {
                            item.ShowedValue = "";
                        }
                    }
                    if (item.ItemKey.Equals("BaseUnit"))
                    {
                        if (inventory.Unit != null)
                        {
                            item.ShowedValue = (inventory.Unit as Ufida.T.AA.DTO.UnitDTO).Name;
                        }
                        else
                        {
                            item.ShowedValue = "";
                        }
                    }
                    if (item.ItemKey.Equals("SubUnit"))
                    {
                        if (inventory.UnitGroup != null)
                        {
                            // The sub-unit shown is the non-main unit of the inventory's unit
                            // group with the lowest ChangeRate. The group needs at least one such
                            // unit, because the first list entry is read without a count check.
                            object unitGroupID = (inventory.UnitGroup as Ufida.T.AA.DTO.UnitGroupDTO).ID;
                            IUnitService service = ServiceFactory.getService(typeof(IUnitService)) as IUnitService;
                            IList listUnit = service.FindList(" UnitDTO.idUnitGroup='" + unitGroupID + "' and UnitDTO.isMainUnit<>1 Order by UnitDTO.ChangeRate ");
                            Ufida.T.AA.DTO.UnitDTO unit = listUnit[0] as Ufida.T.AA.DTO.UnitDTO;
                            // When that unit's ChangeType has this fixed id, the item shows the
                            // group unit whose ID equals the inventory's IdUnitByStock instead; if
                            // no unit matches, the item keeps its previous value.
                            if (unit.ChangeType != null && unit.ChangeType.Id.ToUpper() == "2B546B32-645F-4194-9D60-095680384982")
                            {
                                foreach (Ufida.T.AA.DTO.UnitDTO item2 in listUnit)
                                {
                                    if (item2.ID.ToString().Equals(inventory.IdUnitByStock))
                                    {
                                        item.ShowedValue = item2.Name;
                                        break;
                                    }
                                }
                            }
                            else
                            {
                                item.ShowedValue = unit.Name;
                            }
                        }
                        else
                        {
                            item.ShowedValue = "";
                        }
                    }
                }
            }
            return userDefs;
        }

        /// <summary>
        /// Loads one inventory by matching its id field, with quotes doubled; returns the first
        /// match, or null when nothing matches or the id is empty.
        /// </summary>
        private InventoryDTO GetInventoryDTOByCode(string id)
        {
            if (id != "")
            {
                IInventoryService iService = ServiceFactory.getService(typeof(IInventoryService)) as IInventoryService;
                IList listInventory = iService.FindList("InventoryDTO.id = '" + EscapeSqlValue(id) + "'");
                if (listInventory.Count > 0)
                {
                    return listInventory[0] as InventoryDTO;
                }
                else
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Price mode name; GetFilterSqlDic and GetQueryContextWhereSQL overwrite it with the ST
        /// PriceMode option when they run.
        /// </summary>
        string priceMode = "Inventory";//单价取值方式
        /// <summary>
        /// Inventory column passed to SCMHelper.GetSubUnit as the default sub-unit column.
        /// </summary>
        string DefaultUnit = "idUnitByStock";//默认计量单位
        /// <summary>
        /// Number of quantity decimal places passed to every SCMHelper.GetReportSubQuantity call;
        /// it is read from the current business context when the instance is created.
        /// </summary>
        int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;//数量报表数量小数位
    }
}
