/*
 * Builds the SQL for a sales report that reads line and header rows from one of three table pairs,
 * SA_SaleOrder, SA_SaleInvoice or SA_SaleDelivery, always under the aliases Sales_b and Sales.
 * InitReportSqlContext builds the context from the query, adds computed field expressions, then
 * fills the join map and the data-permission column map. GetLeftJoinDictionary reads the
 * DataSource search item from the context just stored, so it must run after that field is set.
 * GetReportSql later joins the generated SQL parts into one statement. Because every source uses
 * the same aliases, the other joins, special fields and permission columns stay the same whichever
 * tables are chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Execution;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Util;
using Ufida.T.SM.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.QueryExt.DTO;


namespace Ufida.T.SA.Report.Service
{
    internal class SalesReportMessageRpt : ExecutionReportTemplateBase
    {
        /// <summary>
        /// 生成数据SQL
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // The prefix "select " is supplied here, so SelectSql holds only the column list, and
            // the FROM clause and joins come from JoinSql.
            StringBuilder sbReportSql = new StringBuilder("select ");

            sbReportSql.Append(sqlResult.SelectSql);
            sbReportSql.Append(sqlResult.JoinSql);
            sbReportSql.Append(sqlResult.WhereSql);
            // WhereSql and DataAuthSql are appended back to back with no separator, so any spacing
            // or connecting AND has to come from the strings themselves.
            sbReportSql.Append(sqlResult.DataAuthSql);
            //如果要怎么要分组
            if (sqlResult.GroupBySql.Length > 0)
            {
                sbReportSql.Append(" group by " + sqlResult.GroupBySql);
            }
            return sbReportSql.ToString();
        }
        /// <summary>
        /// 初始化sql
        /// </summary>
        protected override ExecutionReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // sqlContext is assigned before GetLeftJoinDictionary runs, because that method reads
            // the search plan from this field.
            sqlContext = new ExecutionReportSqlContextBuilder(c).GenerateReportSqlContext();

            // SpecialFields map a field name to the SQL expression used for it; isPresent becomes
            // '是' when Sales_b.isPresent is 1 and '否' for any other value, including NULL.
            sqlContext.SpecialFields.Add("isPresent", "(case Sales_b.isPresent when 1 then '是' else '否' end) ");
            sqlContext.SpecialFields.Add("idsettlecustomerclass", "settlecustomer.idpartnerclass ");
            sqlContext.SpecialFields.Add("idcustomerclass", "settlecustomer.idpartnerclass ");
            sqlContext.FieldsAndLeftTablesMappingInfo = GetLeftJoinDictionary();
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;

        }
        /// <summary>
        /// 2014-09-12 获取报表所需左关联标
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> GetLeftJoinDictionary()
        {
            // Keys are the table aliases used in the SQL; each entry records the table, the join
            // keyword, the alias it attaches to and the ON condition.
            Dictionary<string, Dictionary<string, string>> leftJoinTableInfoDic = new Dictionary<string, Dictionary<string, string>>();

            String dataSrc = "";
            SearchPlanItem searchPlanItem;
            // When the DataSource item is absent, dataSrc stays empty and the switch falls through
            // to the delivery tables.
            searchPlanItem = sqlContext.SearchPlanInfo.SearchPlanItems["DataSource"];
            if (searchPlanItem != null)
                dataSrc = searchPlanItem.BeginValue;

            // ToUpper lets a lower-case GUID match, e.g. "dd4f2c12-2ba7-4a04-9e4d-4f5d42a0c193"
            // selects the SA_SaleOrder tables.
            switch (dataSrc.ToUpper())
            {
                case "DD4F2C12-2BA7-4A04-9E4D-4F5D42A0C193":
                    {
                        // The line table is the starting table, the only one using " from" with no
                        // parent alias, and the header joins to it through the line's header id
                        // column.
                        leftJoinTableInfoDic["Sales_b"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleOrder_b", " from", "", "", "true");
                        leftJoinTableInfoDic["Sales"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleOrder ", " inner join ", "Sales_b", "Sales_b.IDSaleORderDTO= Sales.id", "false");
                        break;
                    }
                case "314949E5-47D0-494A-B764-1E2751F88788":
                    {
                        leftJoinTableInfoDic["Sales_b"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoice_b", " from", "", "", "true");
                        leftJoinTableInfoDic["Sales"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoice ", " inner join ", "Sales_b", "Sales_b.IDSaleInvoiceDTO= Sales.id", "false");
                        break;
                    }
                default:
                    {
                        leftJoinTableInfoDic["Sales_b"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleDelivery_b", " from", "", "", "true");
                        leftJoinTableInfoDic["Sales"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleDelivery", " inner join ", "Sales_b", "Sales_b.IDSaleDeliveryDTO= Sales.id", "false");
                        break;
                    }
            }
            // Every later join is written against the aliases Sales and Sales_b, so it applies
            // unchanged to whichever source was picked above.
            leftJoinTableInfoDic["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "Sales", "Department.id=Sales.iddepartment", "false");
            leftJoinTableInfoDic["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "Sales", "Clerk.id=Sales.idclerk", "false");
            leftJoinTableInfoDic["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project ", " left join ", "Sales_b", "Project.id=Sales_b.idproject", "false");
            // Customer, currency, both customer classes, settlement customer, inventory, inventory
            // class and unit use inner joins, so a line missing any of these rows drops out;
            // department, clerk, project, salesmen, sales departments, district and brand are left
            // joins and keep the line.
            leftJoinTableInfoDic["Customer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", " inner join ", "Sales", "Customer.id=Sales.idcustomer", "false");
            leftJoinTableInfoDic["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency ", " inner join ", "Sales", "Currency.id=Sales.idCurrency", "false");
            // SaleDepartment, SaleMan and District hang off Customer rather than the document, so
            // they show the customer's master data, not values stored on the sale.
            leftJoinTableInfoDic["SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "Customer", "SaleDepartment.id=Customer.idsaledepartment", "false");
            leftJoinTableInfoDic["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "Customer", "SaleMan.id=Customer.idsaleman", "false");
            leftJoinTableInfoDic["District"] = ReportSqlBuilder.GetLeftTableMapping("AA_District ", " left join ", "Customer", "District.id=Customer.iddistrict", "false");
            leftJoinTableInfoDic["CustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " inner join ", "Customer", "CustomerClass.id=Customer.idpartnerclass", "false");
            // SettleCustomer gets its own chain of department, salesman and class joins, parallel
            // to the Customer chain.
            leftJoinTableInfoDic["SettleCustomer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", " inner join ", "Sales", "SettleCustomer.id=Sales.idsettleCustomer", "false");
            leftJoinTableInfoDic["SettleSaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "SettleCustomer", "SettleSaleDepartment.id=SettleCustomer.idsaledepartment", "false");
            leftJoinTableInfoDic["SettleSaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "SettleCustomer", "SettleSaleMan.id=SettleCustomer.idsaleman", "false");
            leftJoinTableInfoDic["SettleCustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " inner join ", "SettleCustomer", "SettleCustomerClass.id=SettleCustomer.idpartnerclass", "false");
            leftJoinTableInfoDic["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", " inner join ", "Sales_b", "Inventory.id=Sales_b.idInventory", "false");
            leftJoinTableInfoDic["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass ", " inner join ", "Inventory", "InventoryClass.id=Inventory.idinventoryclass", "false");
            // Brand is a derived table of enumeration items filtered by one idEnum, matched to
            // Inventory.productInfo.
            leftJoinTableInfoDic["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37') ", " left join ", "Inventory", "Brand.id=Inventory.productInfo", "false");
            leftJoinTableInfoDic["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " inner join ", "Sales_b", "BaseUnit.Id =Sales_b.idunit", "false");

            return leftJoinTableInfoDic;
        }

        /// <summary>
        /// Maps each DTO type name used by data permissions to the column it restricts; a new
        /// dictionary is built on each call, and only the shared aliases appear, so one map serves
        /// all three sources.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();

            dataAuthFieldMapping["DepartmentDTO"] = "Sales.IDDepartment";
            dataAuthFieldMapping["InventoryDTO"] = "Sales_b.IDInventory";
            dataAuthFieldMapping["PersonDTO"] = "Sales.IDClerk";
            dataAuthFieldMapping["PartnerDTO"] = "Sales.IDCustomer";
            // Permission by user is checked against the document maker, not the clerk, which
            // PersonDTO covers.
            dataAuthFieldMapping["UserDTO"] = "Sales.MakerId";
            dataAuthFieldMapping["ProjectDTO"] = "Sales_b.idproject";
            dataAuthFieldMapping["UnitDTO"] = "Sales_b.idunit";
            return dataAuthFieldMapping;
        }

    }
}
