/*
 * Serves the management overview report. GetReportDataSet runs the summary Query of seven query
 * classes with the same parameters and collects their one-row tables in a DataSet.
 * GetSecondReportDataSet picks a single drill-down method based on which key the parameters
 * contain. Every call creates a fresh query object, so the parameter dictionary is the only thing
 * the queries share. GetChildMarketingOrganSql forwards to SASqlHelper.
 */
using System.Collections.Generic;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.Report.Interface;
using System.Data;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SA.Report.Interface;

namespace Ufida.T.SA.Report.Service {
    public class ManageFullViewService : IManageFullViewService {

        public string GetChildMarketingOrganSql(string fieldName, string where, SearchPlanInfo searchPlanInfo) {
            // Delegates to SASqlHelper with the field name IdMarketingOrgan and the given where
            // text and search plan.
            return SASqlHelper.GetChildMarketingOrganSql("IdMarketingOrgan", where, searchPlanInfo);
        }

        public DataSet GetReportDataSet(Dictionary<string, object> queryParameters) {
            // Tables are added in a fixed order: income, cost, purchase, sale, payment,
            // withdrawal, stock.
            DataSet ds = new DataSet();
            IncomeQuery incomeQuery = new IncomeQuery();
            DataTable dtTmp = incomeQuery.Query(queryParameters);
            // DataSet.Tables.Add throws on a duplicate table name, so each Query must return a
            // table with its own name, as Table_Income and Table_Sale do.
            ds.Tables.Add(dtTmp);

            CostQuery costQuery = new CostQuery();
            dtTmp = costQuery.Query(queryParameters);
            ds.Tables.Add(dtTmp);

            CurrentPurchaseQuery currentPurchaseQuery = new CurrentPurchaseQuery();
            dtTmp = currentPurchaseQuery.Query(queryParameters);
            ds.Tables.Add(dtTmp);

            CurrentSaleQuery currentSaleQuery = new CurrentSaleQuery();
            dtTmp = currentSaleQuery.Query(queryParameters);
            ds.Tables.Add(dtTmp);

            PaymentCapitalQuery paymentCapitalQuery = new PaymentCapitalQuery();
            dtTmp = paymentCapitalQuery.Query(queryParameters);
            ds.Tables.Add(dtTmp);

            WithdrawalCapitalQuery withdrawalCapitalQuery = new WithdrawalCapitalQuery();
            dtTmp = withdrawalCapitalQuery.Query(queryParameters);
            ds.Tables.Add(dtTmp);

            StockQuery stockQuery = new StockQuery();
            dtTmp = stockQuery.Query(queryParameters);
            ds.Tables.Add(dtTmp);
            // If any Query throws, the exception propagates and no DataSet is returned.
            return ds;
        }

        public DataTable GetSecondReportDataSet(Dictionary<string, object> queryParameters) {
            // When no recognised key is present, this empty table without columns is returned.
            DataTable dt = new DataTable();

            #region 本期收入
            // Only the presence of a key matters; its value is never read.
            if (queryParameters.ContainsKey("saleIncome")) {
                IncomeQuery incomeQuery = new IncomeQuery();
                dt = incomeQuery.SaleIncomeQuery(queryParameters);
            }
            else if (queryParameters.ContainsKey("distriIncome")) {
                IncomeQuery incomeQuery = new IncomeQuery();
                dt = incomeQuery.DistriIncomeQuery(queryParameters);
            }
            else if (queryParameters.ContainsKey("otherIncome")) {
                IncomeQuery incomeQuery = new IncomeQuery();
                dt = incomeQuery.OtherIncomeQuery(queryParameters);
            }
            #endregion
            #region 本期成本
            else if (queryParameters.ContainsKey("saleCost")) {
                // The cost keys map to CostQuery drill-downs; the method names differ from the key
                // names, so saleCost calls SaleDispatchQuery.
                CostQuery costQuery = new CostQuery();
                dt = costQuery.SaleDispatchQuery(queryParameters);
            }
            else if (queryParameters.ContainsKey("distriCost")) {
                CostQuery costQuery = new CostQuery();
                dt = costQuery.DistriCostQuery(queryParameters);
            }
            else if (queryParameters.ContainsKey("otherCost")) {
                CostQuery costQuery = new CostQuery();
                dt = costQuery.OtherDispatchQuery(queryParameters);
            }
            else if (queryParameters.ContainsKey("expense")) {
                CostQuery costQuery = new CostQuery();
                dt = costQuery.ExpenseQuery(queryParameters);
            }
            #endregion
            #region 当期采购
            else if (queryParameters.ContainsKey("purchaseOrderAmount")) {
                // The purchase keys map to CurrentPurchaseQuery drill-downs for orders and
                // arrivals.
                CurrentPurchaseQuery currentPurchaseQuery = new CurrentPurchaseQuery();
                dt = currentPurchaseQuery.PurchaseOrderQuery(queryParameters);
            }
            else if (queryParameters.ContainsKey("purchaseArrivalAmount")) {
                CurrentPurchaseQuery currentPurchaseQuery = new CurrentPurchaseQuery();
                dt = currentPurchaseQuery.PurchaseArrivalQuery(queryParameters);
            }
            #endregion
            #region 当期销售
            // saleOrderAmount, saleDeliveryAmount and distriAmount map to the three
            // CurrentSaleQuery drill-downs, which return per-customer or per-store rows.
            if (queryParameters.ContainsKey("saleOrderAmount")) {
                CurrentSaleQuery currentSaleQuery = new CurrentSaleQuery();
                dt = currentSaleQuery.SaleOrderQuery(queryParameters);
            }
            else if (queryParameters.ContainsKey("saleDeliveryAmount")) {
                CurrentSaleQuery currentSaleQuery = new CurrentSaleQuery();
                dt = currentSaleQuery.SaleDeliveryQuery(queryParameters);
            }
            else if (queryParameters.ContainsKey("distriAmount")) {
                CurrentSaleQuery currentSaleQuery = new CurrentSaleQuery();
                dt = currentSaleQuery.DistriQuery(queryParameters);
            }
            #endregion
            #region 支出
            else if (queryParameters.ContainsKey("currentFExpenseAllAmount")) {
                // The payment keys map to PaymentCapitalQuery drill-downs.
                PaymentCapitalQuery paymentCapitalQuery = new PaymentCapitalQuery();
                dt = paymentCapitalQuery.FExpenseQuery(queryParameters);
            }
            else if (queryParameters.ContainsKey("currentYFExpenseAmount")) {
                PaymentCapitalQuery paymentCapitalQuery = new PaymentCapitalQuery();
                dt = paymentCapitalQuery.YFExpenseQuery(queryParameters);
            }
            else if (queryParameters.ContainsKey("YFbalanceAmount")) {
                PaymentCapitalQuery paymentCapitalQuery = new PaymentCapitalQuery();
                dt = paymentCapitalQuery.YFBalanceQuery(queryParameters);
            }
            #endregion
            #region 收入
            else if (queryParameters.ContainsKey("cashAccount")) {
                // cashAccount selects BankAccountQuery, and the remaining keys select the other
                // WithdrawalCapitalQuery drill-downs.
                WithdrawalCapitalQuery withdrawalCapitalQuery = new WithdrawalCapitalQuery();
                dt = withdrawalCapitalQuery.BankAccountQuery(queryParameters);
            }
            else if (queryParameters.ContainsKey("currentSIncomeAmount")) {
                WithdrawalCapitalQuery withdrawalCapitalQuery = new WithdrawalCapitalQuery();
                dt = withdrawalCapitalQuery.CurrentSExpenseQuery(queryParameters);
            }
            else if (queryParameters.ContainsKey("currentYSIncomeAmoumt")) {
                WithdrawalCapitalQuery withdrawalCapitalQuery = new WithdrawalCapitalQuery();
                dt = withdrawalCapitalQuery.CurrentYSQuery(queryParameters);
            }
            else if (queryParameters.ContainsKey("YSbalanceAmount")) {
                WithdrawalCapitalQuery withdrawalCapitalQuery = new WithdrawalCapitalQuery();
                dt = withdrawalCapitalQuery.YSBalanceQuery(queryParameters);
            }
            #endregion
            // The caller receives whichever drill-down table was chosen, or the empty table.
            return dt;
        }

    }
}
