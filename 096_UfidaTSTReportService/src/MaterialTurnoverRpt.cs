/*
 * Builds a material turnover report, which compares outbound stock with the stock held over a date
 * range, and leaves its rows in a database temp table. InitReportSqlContext runs first. It
 * registers table joins and data-authority columns, works out the range from the search plan, the
 * management-view query string or the system periods, and stores the dates, day count and analysis
 * method in fields. GetReportSql then unions an opening-balance query (vouchers before the range)
 * with an in-period query and regroups the result through an account-style context. It writes the
 * rows to a staging table, computes turnover rate, days and difference with ordered UPDATE
 * statements, and copies the rows with a row index into sqlContext.DbTempTableName.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base;
using Ufida.T.SCM.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// Instance fields carry state from InitReportSqlContext to GetReportSql, so GetReportSql
    /// assumes the dates, day count and analysis method have already been filled in.
    /// </summary>
    public class MaterialTurnoverRpt: SumReportTemplateBase
    {
        /// <summary>
        /// Range bounds are kept as 'yyyy-MM-dd HH:mm:ss' text and concatenated directly into the
        /// SQL strings, with the start at 00:00:00 and the end at 23:59:59.
        /// </summary>
        private string BeginDate = string.Empty;
        private string EndDate = string.Empty;
        /// <summary>
        /// Anydays holds the whole days between EndDate and BeginDate, truncated; days holds
        /// Anydays + 1 as text and is emitted as the AnalistDays column.
        /// </summary>
        private double Anydays = 0;
        private string days = string.Empty;
        /// <summary>
        /// Holds the search plan's AnalysisMethod value, or "1" by default; "1" and "ByQuantity"
        /// select quantity-based turnover, and any other value selects amount-based turnover.
        /// </summary>
        private string AnalysisMethod = string.Empty;
        /// <summary>
        /// Inventory column naming the sub unit, resolved in MaterialTurnoverRPTSumLeftJoin from
        /// DefaultUnit and spliced into join conditions as inventory.{idUnit}.
        /// </summary>
        private string idUnit = string.Empty;
        private string DefaultUnit = "idUnitByStock";
        //数量精度
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;

        #region 获取生成报表SQL语句
        /// <summary>
        /// 获取生成报表SQL语句
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // Outer query that regroups the union of the opening-balance and in-period parts.
            StringBuilder sql = new StringBuilder(@" select ");
            #region AnalysisByVoucher
            // In-period part: vouchers dated inside the range, with outbound totals and
            // day-weighted balances.
            StringBuilder AnalysisByVoucher = new StringBuilder(@" select ");

            //1.增加销售出库单期末结存这样类型的单据 
            StringBuilder VoucherPreDay = new StringBuilder(@" select ");
            // Keeps the marketing-organ filter built in the default branch so the in-period part
            // can reuse it without building it again.
            string _where=string.Empty;
            VoucherPreDay.Append(sqlResult.SelectSql + ",");
            // Turnover columns start at zero and are filled later by UPDATE statements on the
            // staging table.
            VoucherPreDay.Append("CAST(0.00 as numeric(28,2)) as TurnoverRate, ");
            VoucherPreDay.Append("CAST(0.00 as numeric(28,2)) as TurnoverDays,");
            VoucherPreDay.Append("CAST(0.00 as numeric(28,2)) as TurnoverDiff,");
            VoucherPreDay.Append("avg(Inventory.standardturnoverdays) as standardturnoverdays,");
            // Opening balances contribute no outbound movement, only stock held.
            VoucherPreDay.Append("sum(CAST(0.00 as numeric(28,8))) as OutBaseQuantity,");
            VoucherPreDay.Append("sum(CAST(0.00 as numeric(28,8))) as OutAmount,");
            // Each pre-range balance is weighted by the full number of calendar days in the range.
            // DateDiff counts day boundaries, so a range from the 1st 00:00:00 to the 31st
            // 23:59:59 gives 30 + 1 = 31 days, and a net balance of 50 becomes 1550 stock-days.
            VoucherPreDay.Append("sum((DateDiff(D,'" + BeginDate + "','" + EndDate + "')+1) * (ISNULL(ArrivalBaseQuantity,0)-ISNULL(DispatchBaseQuantity,0))) as SumBaseQuantity,");
            VoucherPreDay.Append("sum((DateDiff(D,'" + BeginDate + "','" + EndDate + "')+1)*(ISNULL(ArrivalAmount,0)-ISNULL(DispatchAmount,0))) as SumAmount");
            VoucherPreDay.Append(" " + sqlResult.JoinSql);
            // Three exclusive filters apply. The inventory-centre case restricts to the one
            // inventory in the partnerID query string, with single quotes doubled; the management
            // full view adds its own condition; otherwise child marketing organs from the search
            // plan are added.
            if (STSqlHelper.GetInventoryCentreArgu(sqlContext))
            {
                sqlResult.WhereSql = sqlResult.WhereSql + " and RDDetail.idinventory='" + ((sqlContext as SumReportSqlContext).QueryString["partnerID"] ?? "").Replace("'", "''") + "'";

            }
            else if (STSqlHelper.GetManageFullViewArgu((sqlContext as SumReportSqlContext)))
            {
                sqlResult.WhereSql += STSqlHelper.GetManageFullViewArgu("RDDetail.VoucherDate", "RDDetail.IdmarketingOrgan", "IdCustomerType", false);
                // Any (IdCustomerType=...) clause in the where text, matched case-insensitively up
                // to its first closing parenthesis, is replaced by 1=1, so customer type does not
                // narrow this report.
                System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"\(IdCustomerType=(.*?)\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                sqlResult.WhereSql = re.Replace(sqlResult.WhereSql, " 1=1 ");
            }
            else
            {
                _where = STSqlHelper.GetChildMarketingOrganSql("RDDetail.IdmarketingOrgan", "", (sqlContext as SumReportSqlContext).SearchPlanInfo);
                sqlResult.WhereSql += _where;
            }
            VoucherPreDay.Append(sqlResult.WhereSql);
            // Only vouchers strictly before the range start feed the opening balance.
            VoucherPreDay.Append(" and voucherdate < '" + BeginDate + "' ");
            // Keeps rows in one voucher state and only inventories flagged as material or sale
            // items; the in-period part repeats these filters so both halves cover the same stock.
            VoucherPreDay.Append(" and voucherstate='CB61249F-8222-44E0-B177-61FBC108AB61' and (Inventory.isMaterial=1 or Inventory.isSale=1)");
            // Rows dated before the system start date are kept only for the one listed voucher
            // type.
            VoucherPreDay.Append(" and (VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "' or IDVoucherType='AC3E4CA8-18ED-4E48-8464-F64379BCB10D')");
            VoucherPreDay.Append(sqlResult.DataAuthSql);
            VoucherPreDay.Append(" group by " + sqlResult.GroupBySql);

            // Clears the field definitions made in InitReportSqlContext so the in-period
            // expressions below replace them before a second SQL result is generated.
            sqlContext.SpecialFields.Clear();
            sqlContext.NoShowFields.Clear();

            sqlContext.NoShowFields.Add("AnalistDays");
            sqlContext.NoShowFields.Add("AnalysisMethod");
            sqlContext.NoShowFields.Add("OutBaseQuantity");
            sqlContext.NoShowFields.Add("OutAmount");
            sqlContext.NoShowFields.Add("SumBaseQuantity");
            sqlContext.NoShowFields.Add("SumAmount");
            sqlContext.NoShowFields.Add("TurnoverRate");
            sqlContext.NoShowFields.Add("TurnoverDays");
            sqlContext.NoShowFields.Add("TurnoverDiff");
            sqlContext.NoShowFields.Add("standardturnoverdays");
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            // When the SM Retail property is "1", outbound sub quantity also counts a third
            // voucher type.
            bool bRetail = MetaDataProcessor.GetProperty("SM", "Retail").Equals("1");
            if (bRetail)
            {
                sqlContext.SpecialFields.Add("OutSubQuantity", "(case when idvouchertype in ('{8D7408AD-00B4-4B5B-A2EB-1E3E19386C0A}','{BB007F33-C0F0-4A19-8588-1E0E314D1F56}','{CE55890B-19DE-45B7-969D-99CAEB47A050}') then (ISNULL(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDDetail.idbaseunit", "RDDetail.DispatchBaseQuantity", "RDRecord_b.DispatchSubQuantity") + ",0)) else 0 end)");
            }
            else
            {
                sqlContext.SpecialFields.Add("OutSubQuantity", "(case when idvouchertype in ('{8D7408AD-00B4-4B5B-A2EB-1E3E19386C0A}','{BB007F33-C0F0-4A19-8588-1E0E314D1F56}') then (ISNULL(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDDetail.idbaseunit", "RDDetail.DispatchBaseQuantity", "RDRecord_b.DispatchSubQuantity") + ",0)) else 0 end)");
            }
            // In-period sub quantity is weighted by the days from the voucher to the range end
            // plus half a day: a voucher on the 10th, with the range ending on the 31st, gets 21 +
            // 0.5 = 21.5.
            sqlContext.SpecialFields.Add("SumSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDDetail.idbaseunit", "(Datediff(D,VoucherDate,'" + EndDate + "')+0.5)* (ISNULL(ArrivalBaseQuantity,0)-ISNULL(DispatchBaseQuantity,0))", "(Datediff(D,VoucherDate,'" + EndDate + "')+0.5) * (ISNULL(ArrivalSubQuantity,0)-ISNULL(DispatchSubQuantity,0))"));
            sqlContext.SpecialFields.Add("BaseQuantity", "(ISNULL(ArrivalBaseQuantity,0)-ISNULL(DispatchBaseQuantity,0))");
            sqlContext.SpecialFields.Add("SubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDDetail.idbaseunit", "(ISNULL(ArrivalBaseQuantity,0)-ISNULL(DispatchBaseQuantity,0))", "(ISNULL(ArrivalSubQuantity,0)-ISNULL(DispatchSubQuantity,0))"));
            sqlContext.SpecialFields.Add("Amount", "(ISNULL(ArrivalAmount,0)-ISNULL(DispatchAmount,0))");
            // Regenerates the select, join, where and group parts from the updated context for the
            // in-period query.
            ReportSqlResult sqlResultVoucherPre = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);

            //加载数据
            AnalysisByVoucher.Append(sqlResultVoucherPre.SelectSql + ",");
            AnalysisByVoucher.Append("CAST(0.00 as numeric(28,2)) as TurnoverRate, ");
            AnalysisByVoucher.Append("CAST(0.00 as numeric(28,2)) as TurnoverDays,");
            AnalysisByVoucher.Append("CAST(0.00 as numeric(28,2)) as TurnoverDiff,");
            AnalysisByVoucher.Append("avg( Inventory.standardturnoverdays ) as standardturnoverdays,");
            // Outbound totals count dispatch quantity and amount only for the five listed voucher
            // types; other dispatches still reduce the balance below but add nothing to outbound.
            AnalysisByVoucher.Append("sum((case when idvouchertype in ('{8D7408AD-00B4-4B5B-A2EB-1E3E19386C0A}','{BB007F33-C0F0-4A19-8588-1E0E314D1F56}','{CE55890B-19DE-45B7-969D-99CAEB47A050}','{7ECE187A-9539-4663-BE52-8420EDCC0F81}','{5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16}') then (ISNULL(DispatchBaseQuantity,0)) else 0 end)) as OutBaseQuantity,");
            AnalysisByVoucher.Append("sum((case when idvouchertype in ('{8D7408AD-00B4-4B5B-A2EB-1E3E19386C0A}','{BB007F33-C0F0-4A19-8588-1E0E314D1F56}','{CE55890B-19DE-45B7-969D-99CAEB47A050}','{7ECE187A-9539-4663-BE52-8420EDCC0F81}','{5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16}') then (ISNULL(DispatchAmount,0)) else 0 end)) as OutAmount,");
            // Same day weighting as SumSubQuantity, so a net receipt of 10 on the 10th adds 215
            // stock-days to a range ending on the 31st.
            AnalysisByVoucher.Append("sum((Datediff(D,VoucherDate,'" + EndDate + "')+0.5)* (ISNULL(ArrivalBaseQuantity,0)-ISNULL(DispatchBaseQuantity,0))) as SumBaseQuantity,");
            AnalysisByVoucher.Append("sum((Datediff(D, VoucherDate , '" + EndDate + "')+0.5)* (ISNULL(ArrivalAmount,0)-ISNULL(DispatchAmount,0))) as SumAmount ");
            AnalysisByVoucher.Append(sqlResultVoucherPre.JoinSql);
            // Same three-way filter as above, applied to the freshly generated where clause; the
            // default branch reuses _where rather than building the organ filter again.
            if (STSqlHelper.GetInventoryCentreArgu(sqlContext))
            {
                sqlResultVoucherPre.WhereSql = sqlResultVoucherPre.WhereSql + " and RDDetail.idinventory='" + ((sqlContext as SumReportSqlContext).QueryString["partnerID"] ?? "").Replace("'", "''") + "'";

            }
            else if (STSqlHelper.GetManageFullViewArgu((sqlContext as SumReportSqlContext)))
            {
                sqlResultVoucherPre.WhereSql += STSqlHelper.GetManageFullViewArgu("RDDetail.VoucherDate", "RDDetail.IdmarketingOrgan", "IdCustomerType", false);
                System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(@"\(IdCustomerType=(.*?)\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                sqlResultVoucherPre.WhereSql = re.Replace(sqlResultVoucherPre.WhereSql, " 1=1 ");
            }
            else
            {
                sqlResultVoucherPre.WhereSql += _where;
            }
            AnalysisByVoucher.Append(sqlResultVoucherPre.WhereSql);
            AnalysisByVoucher.Append(sqlResultVoucherPre.DataAuthSql);
            // Both ends of the range are inclusive, and EndDate ends at 23:59:59, so the whole
            // last day counts.
            AnalysisByVoucher.Append(" and (voucherdate >= '" + BeginDate + "' and voucherdate <= '" + EndDate + "') ");
            AnalysisByVoucher.Append(" and  voucherstate='CB61249F-8222-44E0-B177-61FBC108AB61'  and (Inventory.isMaterial=1 or Inventory.isSale=1)");
            AnalysisByVoucher.Append(" and (IDVoucherType='AC3E4CA8-18ED-4E48-8464-F64379BCB10D' or VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "')");
            AnalysisByVoucher.Append("group by " + sqlResultVoucherPre.GroupBySql);

            // The outer query takes its select and group lists from an account-report context
            // converted from the same sqlContext.
            AccountReportSqlContext sqlContext1 = SqlContextConvert<SumReportSqlContext, AccountReportSqlContext>.Convert(sqlContext);
            sqlResultVoucherPre = ReportSqlInterpreterFactory<AccountReportSqlContext>.GetReportSqlResult(sqlContext1);

            //由于库存账和科目账的GroupBySql中多了ID，这样在下面的能按的下钻后面不会被自动加上引用表名
            sqlResultVoucherPre.SelectSql = sqlResultVoucherPre.SelectSql.Replace("ReportSubunitName.name as SubUnit", "SubUnit");
            sqlResultVoucherPre.GroupBySql = sqlResultVoucherPre.GroupBySql.Replace("ReportSubunitName.name", "SubUnit");
            sql.Append(sqlResultVoucherPre.SelectSql + " , ");
            sql.Append("CAST(0.00 as numeric(28,2)) as TurnoverRate,");
            sql.Append("CAST(0.00 as numeric(28,2)) as TurnoverDays,");
            sql.Append("CAST(0.00 as numeric(28,2)) as TurnoverDiff,");
            sql.Append("avg(standardturnoverdays) as standardturnoverdays,");
            // Outer sums add the two halves, so each group's SumBaseQuantity is opening stock-days
            // plus in-period stock-days.
            sql.Append("sum(OutBaseQuantity) as OutBaseQuantity,");
            sql.Append("sum(OutAmount) as OutAmount,");
            sql.Append("sum(SumBaseQuantity) as SumBaseQuantity,");
            sql.Append("sum(SumAmount) as SumAmount,");
           
            // AnalistDays is the literal day count from InitReportSqlContext. The AnalysisMethod
            // column is 1 only for "ByQuantity" and 2 for any other value, including the default
            // "1".
            sql.Append(days + " as AnalistDays ,");
            sql.Append(AnalysisMethod == "ByQuantity" ? "1" : "2");
            sql.Append(" as AnalysisMethod ");
            sql.Append(" from (");

            // union all keeps every row from both halves for the outer sums.
            sql.Append(VoucherPreDay);
            sql.Append(" union all ");
            sql.Append(AnalysisByVoucher);
            sql.Append(" ) MaterialTurnover ");
            sql.Append("group by " + sqlResultVoucherPre.GroupBySql);


            DBSession dbSession = DBSessionFactory.getUserCtrlTranSession();
            // A staging table with the TEMP_0_ST_ prefix holds the raw result. It and the final
            // table are each dropped first if they exist as user tables, because select into fails
            // when the target table already exists.
            string _createTableName = "TEMP_0_ST_" + sqlContext.DbTempTableName;
            dbSession.execute(" if exists (select name from sysobjects where id = object_id(N'" + _createTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)" + "begin truncate table " + _createTableName + ";drop table " + _createTableName + " end");

            dbSession = DBSessionFactory.getUserCtrlTranSession();
            dbSession.execute(" if exists (select name from sysobjects where id = object_id(N'" + sqlContext.DbTempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)" + "begin truncate table " + sqlContext.DbTempTableName + ";drop table " + sqlContext.DbTempTableName + " end");

            dbSession = DBSessionFactory.getUserCtrlTranSession();
            // select into creates the staging table from the outer query's columns, including the
            // zeroed turnover columns typed numeric(28,2).
            dbSession.execute(" select * into " + _createTableName + " from (" + sql.ToString() + ") temptable ");


            // Rate is outbound times the day count divided by stock-days, which equals outbound
            // over average stock; stock-days below 0.0000001 in absolute value give null. Example:
            // 31 days, outbound 100 and 1550 stock-days gives 31*100/1550 = 2.
            if (AnalysisMethod == "1" || AnalysisMethod == "ByQuantity")
            {
                dbSession = DBSessionFactory.getUserCtrlTranSession();
                dbSession.execute(" Update " + _createTableName + " set TurnoverRate=(case when abs(ISNULL(SumBaseQuantity,0))<0.0000001 then null else (ISNULL(AnalistDays,0)*ISNULL(OutBaseQuantity,0))/SumBaseQuantity end)");
            }
            else
            {
                // Amount-based rate, using the same formula with OutAmount and SumAmount.
                dbSession = DBSessionFactory.getUserCtrlTranSession();
                dbSession.execute(" Update " + _createTableName + " set TurnoverRate=(case when abs(ISNULL(SumAmount,0))<0.0000001 then null else (ISNULL(AnalistDays,0)*ISNULL(OutAmount,0))/SumAmount end)");
            }
            // Must follow the rate update: days = AnalistDays / rate, null when the rate is near
            // zero or null, so 31 / 2 gives 15.5.
            dbSession = DBSessionFactory.getUserCtrlTranSession();
            dbSession.execute(" Update " + _createTableName + " set TurnoverDays=(case when abs(ISNULL(TurnoverRate,0))<0.0000001 then null else (AnalistDays)/TurnoverRate end)");
            // Must follow the days update, since it measures the gap from standard turnover days
            // with nulls treated as 0: 15.5 against a standard of 10 gives 5.5, and a null
            // TurnoverDays with standard 10 gives -10.
            dbSession = DBSessionFactory.getUserCtrlTranSession();
            dbSession.execute(" Update " + _createTableName + " set TurnoverDiff=(ISNULL(TurnoverDays,0)-ISNULL(standardturnoverdays,0))");

            dbSession = DBSessionFactory.getUserCtrlTranSession();
            // Copies the finished rows into sqlContext.DbTempTableName with a 1-based identity
            // rowIndex.
            dbSession.execute(" select rowIndex=Identity(int,1,1),* into " + sqlContext.DbTempTableName + " from " + _createTableName);
            // The report rows already sit in DbTempTableName, so the returned SQL is a constant
            // one-row select.
            return " select 1 ";
            #endregion
        }

        /// <summary>
        /// Left empty: GetReportSql already filled the report table, so nothing is created from
        /// reportSql here.
        /// </summary>
        protected override void CreateDataBaseTableByReportSql(string reportSql)
        {
        }
        #endregion

        //权限过滤字段的映射关系
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Maps each data-authority DTO name to the RDDetail column the permission filter
            // applies to; only warehouse and inventory are mapped.
            Dictionary<string, string> ht = new Dictionary<string, string>();
            ht["WarehouseDTO"] = "RDDetail.idwarehouse";
            ht["InventoryDTO"] = "RDDetail.idinventory";

            return ht;
        }

        /// <summary>
        /// Describes each table alias the report may reference: its table or subquery, join
        /// keyword, parent alias, join condition, and a flag that is true only for the root
        /// RDDetail.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> MaterialTurnoverRPTSumLeftJoin()
        {
            Dictionary<string, Dictionary<string, string>> htLor = new Dictionary<string, Dictionary<string, string>>();

            htLor["RDDetail"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDDetail", " from", "", "", "true");
            // Warehouse, Inventory and BaseUnit are inner joins, so detail rows without a match
            // are dropped; the other tables are left joins.
            htLor["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDDetail", "RDDetail.idwarehouse=Warehouse.id", "false");
            htLor["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDDetail", "RDDetail.IDInventory=Inventory.ID", "false");
            htLor["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");
            htLor["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDDetail", "RDDetail.idBaseUnit=BaseUnit.id", "false");
            // Brand is a subquery over enum items limited to one enum id, joined on
            // Inventory.productInfo.
            htLor["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false");
            htLor["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDDetail", "RDDetail.idProject=Project.id", "false");
            htLor["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
            htLor["RDDetail_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDDetail", "RDDetail.idmarketingOrgan=RDDetail_MarketingOrgan.id", "false");

            // Side effect: sets the idUnit field, which the next two join conditions splice in as
            // an inventory column.
            idUnit = SCMHelper.GetSubUnit(sqlContext, DefaultUnit);
            string _onSql1 = string.Format("inventory.{0}=ReportSubunitName.id", idUnit);
            htLor["ReportSubunitName"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "Left join", "Inventory", _onSql1, "False");

            // Unit price rows must match both the chosen unit and the inventory.
            _onSql1 = "ReportSubunitPrice.idunit=inventory.{0} and inventory.id=ReportSubunitPrice.Idinventory";
            _onSql1 = string.Format(_onSql1, idUnit);
            htLor["ReportSubunitPrice"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice", "left join", "Inventory", _onSql1, "False");  // 批次的单位售价
            return htLor;
        }


        /// <summary>
        /// Builds the SQL context and registers joins and data-authority columns, then fixes the
        /// date range, day count, analysis method and initial field expressions that GetReportSql
        /// reads.
        /// </summary>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext queryContext)
        {
            sqlContext = new SumReportSqlContextBuilder(queryContext).GenerateReportSqlContext();
            sqlContext.FieldsAndLeftTablesMappingInfo = MaterialTurnoverRPTSumLeftJoin();
            //权限过滤字段的映射关系
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();

            // begPeriod and endPeriod end up holding the range; only their BeginDate and EndDate
            // are read once the branches finish.
            AccountInfo info = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            PeriodDTO begPeriod = new PeriodDTO();
            PeriodDTO endPeriod = new PeriodDTO();
            // The search-plan branch runs only when the voucher-date item exists and neither bound
            // is an empty string; a null bound passes that test and then throws below.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord.VoucherDate"] != null && sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord.VoucherDate"].BeginValue != "" && sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord.VoucherDate"].EndValue != "")
            {
                if (sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord.VoucherDate"].BeginValue != null)
                {
                    BeginDate = sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord.VoucherDate"].BeginValue;
                }
                else
                {
                    throw new Exception("开始日期不能为空");
                }
                if (sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord.VoucherDate"].EndValue != null)
                {
                    EndDate = sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord.VoucherDate"].EndValue;
                }
                else
                {
                    throw new Exception("结束日期不能为空");
                }
                // Each bound is split on '.' and its first two parts are parsed as integers for
                // GetPeriodInfo, so a value without a dot or with non-numeric parts throws.
                // BeginDate and EndDate set here are overwritten further down from the periods.
                string[] tdbegin = BeginDate.Split('.');
                string[] tdend = EndDate.Split('.');
                info.GetPeriodInfo(Convert.ToInt32(tdbegin[0]), Convert.ToInt32(tdbegin[1]), ref begPeriod);
                info.GetPeriodInfo(Convert.ToInt32(tdend[0]), Convert.ToInt32(tdend[1]), ref endPeriod);
            }
            else if (STSqlHelper.GetManageFullViewArgu((sqlContext)))//管理视图特殊处理
            {
                info = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
                // The management view starts from the first and last system periods and narrows
                // them with the begDate and endDate query strings.
                begPeriod = ReportDateHelper.GetSysBeginPeriodDTO();
                endPeriod = ReportDateHelper.GetSysEndPeriodDTO();
                if (!string.IsNullOrEmpty((sqlContext as SumReportSqlContext).QueryString["begDate"]) && !string.IsNullOrEmpty((sqlContext as SumReportSqlContext).QueryString["endDate"]))
                {
                    // A start at or after the last period end, or an end at or before the first
                    // period start, collapses both bounds to 1900-01-01, which later yields a
                    // one-day range with days = 1.
                    if (Convert.ToDateTime((sqlContext as SumReportSqlContext).QueryString["begDate"]) >= endPeriod.DEnd)
                    {
                        begPeriod.BeginDate = endPeriod.EndDate = Convert.ToDateTime("1900-01-01 00:00:00");
                    }
                    else if (Convert.ToDateTime((sqlContext as SumReportSqlContext).QueryString["begDate"].ToString()) > begPeriod.DBegin && Convert.ToDateTime((sqlContext as SumReportSqlContext).QueryString["begDate"].ToString()) < endPeriod.DEnd)
                    {
                        // A start strictly inside the system periods lets GetManageFullViewPeriod
                        // adjust begPeriod from that date.
                        STSqlHelper.GetManageFullViewPeriod((sqlContext as SumReportSqlContext).QueryString["begDate"].ToString(), ref begPeriod);
                    }
                    if (Convert.ToDateTime((sqlContext as SumReportSqlContext).QueryString["endDate"]) <= begPeriod.DBegin)
                    {
                        begPeriod.BeginDate = endPeriod.EndDate = Convert.ToDateTime("1900-01-01 00:00:00");
                    }
                    else if (Convert.ToDateTime((sqlContext as SumReportSqlContext).QueryString["endDate"]) < endPeriod.DEnd && Convert.ToDateTime((sqlContext as SumReportSqlContext).QueryString["endDate"]) > begPeriod.DBegin)
                    {
                        STSqlHelper.GetManageFullViewPeriod((sqlContext as SumReportSqlContext).QueryString["endDate"].ToString(), ref endPeriod);
                    }
                }
                else if (!string.IsNullOrEmpty((sqlContext as SumReportSqlContext).QueryString["begDate"]) && string.IsNullOrEmpty((sqlContext as SumReportSqlContext).QueryString["endDate"]))
                {
                    // With only a start date, the same start rules apply and the end stays at the
                    // last system period.
                    if (Convert.ToDateTime((sqlContext as SumReportSqlContext).QueryString["begDate"]) >= endPeriod.DEnd)
                    {
                        begPeriod.BeginDate = endPeriod.EndDate = Convert.ToDateTime("1900-01-01 00:00:00");
                    }
                    else if (Convert.ToDateTime((sqlContext as SumReportSqlContext).QueryString["begDate"].ToString()) > begPeriod.DBegin && Convert.ToDateTime((sqlContext as SumReportSqlContext).QueryString["begDate"].ToString()) < endPeriod.DEnd)
                    {
                        STSqlHelper.GetManageFullViewPeriod((sqlContext as SumReportSqlContext).QueryString["begDate"].ToString(), ref begPeriod);
                    }
                }
                else if (string.IsNullOrEmpty((sqlContext as SumReportSqlContext).QueryString["begDate"]) && !string.IsNullOrEmpty((sqlContext as SumReportSqlContext).QueryString["endDate"]))
                {                    
                    // With only an end date, the same end rules apply and the start stays at the
                    // first system period.
                    if (Convert.ToDateTime((sqlContext as SumReportSqlContext).QueryString["endDate"]) <= begPeriod.DBegin)
                    {
                        begPeriod.BeginDate = endPeriod.EndDate = Convert.ToDateTime("1900-01-01 00:00:00");
                    }
                    else if (Convert.ToDateTime((sqlContext as SumReportSqlContext).QueryString["endDate"]) < endPeriod.DEnd && Convert.ToDateTime((sqlContext as SumReportSqlContext).QueryString["endDate"]) > begPeriod.DBegin)
                    {
                        STSqlHelper.GetManageFullViewPeriod((sqlContext as SumReportSqlContext).QueryString["endDate"].ToString(), ref endPeriod);
                    }
                }
            }
            else
            {
                // Without usable search-plan dates or the management view, the range spans all
                // system periods.
                begPeriod = ReportDateHelper.GetSysBeginPeriodDTO();
                endPeriod = ReportDateHelper.GetSysEndPeriodDTO();
            }


            //计算BeginDate及EndDate
            if (STSqlHelper.GetInventoryCentreArgu(sqlContext))
            {
                // The inventory-centre case ignores the periods and covers only the login day.
                this.BeginDate = ReportDateHelper.GetLoginDate().ToString("yyyy-MM-dd 00:00:00");

                this.EndDate = ReportDateHelper.GetLoginDate().ToString("yyyy-MM-dd 23:59:59");
            }
            else
            {
                this.BeginDate = begPeriod.BeginDate.ToString("yyyy-MM-dd 00:00:00");

                this.EndDate = endPeriod.EndDate.ToString("yyyy-MM-dd 23:59:59");
            }


            // The cast truncates the fractional day: 00:00:00 to 23:59:59 of the same day gives 0,
            // and the 1st to the 31st gives 30.
            this.Anydays = (int)(DateTime.Parse(EndDate) - DateTime.Parse(BeginDate)).TotalDays;

            if (sqlContext.SearchPlanInfo.SearchPlanItems["AnalysisMethod"] != null && sqlContext.SearchPlanInfo.SearchPlanItems["AnalysisMethod"].BeginValue != null)
            {
                AnalysisMethod = sqlContext.SearchPlanInfo.SearchPlanItems["AnalysisMethod"].BeginValue;

            }
            // An empty method defaults to "1", which GetReportSql treats as quantity-based.
            if (AnalysisMethod.Length == 0)
            {
                AnalysisMethod = "1";
            }
            //得到该存货的存货期间
            this.days = (Anydays + 1).ToString();

            //统一数值型字段的长度及数据类型
            sqlContext.NoShowFields.Add("AnalistDays");
            // These calculated fields are kept out of the displayed columns.
            sqlContext.NoShowFields.Add("AnalysisMethod");
            sqlContext.NoShowFields.Add("IDParentInventoryClass");
            sqlContext.NoShowFields.Add("OutBaseQuantity");
            sqlContext.NoShowFields.Add("OutAmount");
            sqlContext.NoShowFields.Add("SumBaseQuantity");
            sqlContext.NoShowFields.Add("SumAmount");
            sqlContext.NoShowFields.Add("TurnoverRate");
            sqlContext.NoShowFields.Add("TurnoverDays");
            sqlContext.NoShowFields.Add("TurnoverDiff");
            sqlContext.NoShowFields.Add("standardturnoverdays");

            // Initial expressions match the opening-balance shape: no outbound sub quantity, and
            // the balance weighted by the whole range's day count. GetReportSql clears them and
            // replaces them for the in-period part.
            sqlContext.SpecialFields.Add("OutSubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("SumSubQuantity", "(DateDiff(D,'" + BeginDate + "','" + EndDate + "')+1) * (ISNULL(ArrivalSubQuantity,0)-ISNULL(DispatchSubQuantity,0))");
            sqlContext.SpecialFields.Add("BaseQuantity", "(ISNULL(ArrivalBaseQuantity,0)-ISNULL(DispatchBaseQuantity,0))");
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            sqlContext.SpecialFields.Add("SubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDDetail.idbaseunit", "(ISNULL(ArrivalBaseQuantity,0)-ISNULL(DispatchBaseQuantity,0))", "(ISNULL(ArrivalSubQuantity,0)-ISNULL(DispatchSubQuantity,0))"));
            sqlContext.SpecialFields.Add("Amount", "(ISNULL(ArrivalAmount,0)-ISNULL(DispatchAmount,0))");
            return sqlContext;
        }
    }
}
