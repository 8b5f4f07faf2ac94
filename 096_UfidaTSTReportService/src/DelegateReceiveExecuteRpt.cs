/*
 * Builds the SQL for an execution report on delegated receipt lines. InitReportSqlContext creates
 * the shared sqlContext and attaches the join-table map and the data-permission column map.
 * GetReportSql then reads that context's search plan and report type to choose extra columns and
 * the closing clause. It joins the ReportSqlResult fragments in SQL order: select list, joins,
 * where, data-permission filter, then order by or group by.
 */
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Execution;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.SCM.Base;
using Ufida.T.SCM.Base.Entity;
using Ufida.T.BAP.Base.Constant;
using System.Collections.Generic;
using System.Text;
using Ufida.T.EAP.ReportModel;


namespace Ufida.T.ST.Report.Service
{
    public  class DelegateReceiveExecuteRpt  : ExecutionReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder query = new StringBuilder("select ");
            string wheresql = "";
            query.Append(sqlResult.SelectSql);

            // Casting to object makes this a plain reference null test. The settlement columns are
            // added only when the item exists and its begin value is exactly "1".
            if (((object)this.sqlContext.SearchPlanInfo.SearchPlanItems["SettleSituation"] != null) && this.sqlContext.SearchPlanInfo.SearchPlanItems["SettleSituation"].BeginValue == "1")
            {
                #region 是否显示剩余信息 -结算未结算视图
                // Each expression starts with a comma, so it extends a non-empty SelectSql. It
                // relies on the RDRecord_b and DelegateSettleView aliases from the join text
                // appended later.
                query.Append(",(RDRecord_b.Quantity - DelegateSettleView.DelegateSettleQuantity) as UnDelegateSettleQuantity,(RDRecord_b.SubQuantity - DelegateSettleView.DelegateSettleSubQuantity) as UnDelegateSettleSubQuantity,(RDRecord_b.BaseQuantity - DelegateSettleView.DelegateSettleBaseQuantity) as UnDelegateSettleBaseQuantity ");
                // UnDelegateSettleOrigTaxAmount and UnDelegateSettleTaxAmount are the remaining
                // quantity times tax price. For example, quantity 10 with 4 settled at price 5
                // gives 30.
                query.Append(",(RDRecord_b.Quantity - DelegateSettleView.DelegateSettleQuantity) * RDRecord_b.OrigTaxManuPrice as UnDelegateSettleOrigTaxAmount,(RDRecord_b.Quantity - DelegateSettleView.DelegateSettleQuantity) * RDRecord_b.TaxManuPrice as UnDelegateSettleTaxAmount ");
                #endregion

            }
            if (((object)this.sqlContext.SearchPlanInfo.SearchPlanItems["PaymentSituation"] != null) && this.sqlContext.SearchPlanInfo.SearchPlanItems["PaymentSituation"].BeginValue == "1")
            {
                #region 是否显示剩余信息 -结算视图 未结算金额=已结算金额-结算单原币含税金额
                // This switch is independent of the settlement switch and also needs PaymentView
                // joined. For example, 100 settled with 60 recorded in PaymentView gives 40.
                query.Append(",(DelegateSettleView.DelegateSettleOrigTaxAmount-PaymentView.OrigSettleAmount) as UnOrigSettleAmount,(DelegateSettleView.DelegateSettleTaxAmount-PaymentView.SettleAmount) as UnSettleAmount ");
                // ReceiveUnOrigPayAmount and ReceiveUnPayAmount are the remaining unsettled value,
                // less the settled amount still unpaid.
                query.Append(",((RDRecord_b.Quantity - DelegateSettleView.DelegateSettleQuantity) * RDRecord_b.OrigTaxPrice - (DelegateSettleView.DelegateSettleOrigTaxAmount-PaymentView.OrigSettleAmount)) as ReceiveUnOrigPayAmount,((RDRecord_b.Quantity - DelegateSettleView.DelegateSettleQuantity) * RDRecord_b.TaxPrice - (DelegateSettleView.DelegateSettleTaxAmount-PaymentView.SettleAmount)) as ReceiveUnPayAmount ");

                #endregion

            }
            query.Append(" " + sqlResult.JoinSql.ToString());
            wheresql = sqlResult.WhereSql;
            // WhereSql is appended with no separating space, so it must bring its own leading
            // space and where keyword.
            query.Append(wheresql);
            query.Append(sqlResult.DataAuthSql);

            // List reports keep the supplied ordering; every other report type is grouped and
            // OrderBySql is dropped.
            if (this.sqlContext.ReportType == ReportType.ListReport)
            {
                query.Append(" " + sqlResult.OrderBySql);
            }
            else
            {
                query.Append(" group by " + sqlResult.GroupBySql);
            }


            return query.ToString();
        }

        protected override ExecutionReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            this.sqlContext = new ExecutionReportSqlContextBuilder(c).GenerateReportSqlContext();

            this.sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetDelegateReceiveExecuteLeftJoinDictionary();
            sqlContext.DataAuthFieldMapping = DelegateReceiveExecuteRpt.GetDataAuthFieldMapping();

            return sqlContext;
        }


        /// <summary>
        /// Each call returns a new dictionary that maps permission object names to columns. Header
        /// fields are on RDRecord, while warehouse and inventory are on the line table RDRecord_b.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> m = new Dictionary<string, string>();
            m["DepartmentDTO"] = "RDRecord.iddepartment";
            m["PersonDTO"] = "RDRecord.idclerk";

            m["UserDTO"] = "RDRecord.makerId";
            m["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            m["PartnerDTO"] = "RDRecord.idpartner";
            m["InventoryDTO"] = "RDRecord_b.idinventory";
            return m;
        }

    }
}
