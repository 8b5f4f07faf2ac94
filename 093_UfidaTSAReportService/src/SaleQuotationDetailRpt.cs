/*
 * Builds the SQL text for the sales quotation detail report on the same report template base.
 * InitReportSqlContext hides the two id columns and sets the data-permission mapping,
 * GetLeftJoinDictionary supplies the join map, and GetReportSql appends the select list, joins,
 * where clause, data-permission text and order-by in sequence. Associated searches restrict rows
 * to a detail-id subquery from the IReportAssociate service. Other searches use the search-plan
 * where clause with marketing organization and retail customer filters. The labor-cost filter is
 * applied in both modes, and an inventory join is added when that filter needs one.
 */
#region 命名空间引用
using System;
using System.Linq;
using System.Text;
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
#endregion
namespace Ufida.T.SA.Report.Service
{
    public class SaleQuotationDetailRpt : DetailReportTemplateBase
    {
        /// <summary>
        /// Each fragment is appended once and in order, so the where text has to be complete before
        /// the data-permission and order-by text follow it.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sb = new StringBuilder("select ");
            sb.Append(sqlResult.SelectSql);
            // Both ids are always added, as voucherID and voucherDetailID; InitReportSqlContext
            // hides these two columns from display.
            sb.Append(", SaleQuotation.id as voucherID,SaleQuotationDetailDTO.id as voucherDetailID");

            sb.Append(sqlResult.JoinSql);
            // SetJoin returns the builder used from here on.
            sb = SASqlHelper.SetJoin(sqlResult, sb, "SaleQuotationDetailDTO");
            // Adds an inventory join only when isLaborCost is "02" or "03" and no inventory join exists
            // yet, so the alias is never joined twice.
            if (this.sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"] != null
                && (this.sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"].BeginValue == "02"
                    || this.sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"].BeginValue == "03") &&
                !sqlResult.JoinSql.ToLower().Contains("aa_inventory"))
            {
                // The alias inventory added here serves the Inventory.isLaborCost conditions
                // appended to the where clause further down.
                sb.Append("inner join aa_inventory  as inventory on SaleQuotationDetailDTO.idinventory=inventory.id");
            }

            string whereSql = string.Empty;
            // In associated and multi-level associated searches, the search-plan where clause is
            // not used. The source report name is stored in queryContext before the service is
            // called, and each returned id is matched against the quotation detail id.
            if (sqlContext.ReportSearchType == ReportSearchType.NewBq || sqlContext.ReportSearchType == ReportSearchType.Bq)//关联查询、多重关联
            {
                IReportAssociate service = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;
                this.queryContext.ReportName = this.sqlContext.QueryString["SourceReportName"];

                whereSql = " where SaleQuotationDetailDTO.id in (" + service.ExecuteAssociate(queryContext).DetailIDSql + ")";
            }
            else
            {
                // The marketing organization helper rewrites the plan's where text before the
                // other filters are appended.
                whereSql = sqlResult.WhereSql;
                whereSql = SASqlHelper.GetChildMarketingOrganSql("SaleQuotation.IdMarketingOrgan", whereSql, this.sqlContext.SearchPlanInfo);

                // Unless ContainRetailCustomer is "1", quotations whose customer is a partner with
                // SellCustomer=1 are excluded. When the item is absent, nothing is added.
                if (this.sqlContext.SearchPlanItems["ContainRetailCustomer"] != null)
                {
                    string strContainRetailCustomer = this.sqlContext.SearchPlanItems["ContainRetailCustomer"].BeginValue;
                    string whereRShotCustomer = string.Empty;
                    if (!"1".Equals(strContainRetailCustomer))//不包含所有商城散客
                    {
                        whereRShotCustomer = " AND ( not exists  (select id from aa_partner where SellCustomer=1 and SaleQuotation.idcustomer = aa_partner.id) )";
                        whereSql = whereSql + whereRShotCustomer;
                    }

                }
                // The helper's returned builder is converted back to text and replaces whereSql.
                whereSql = SASqlHelper.SetWhere(sqlContext, new StringBuilder(whereSql)).ToString();
            }

            // This filter runs after either branch, so it also narrows associated searches. "02"
            // keeps isLaborCost=0 and "03" keeps isLaborCost=1; "01" and other values add nothing.
            if (this.sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"] != null)
            {
                string dict = this.sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"].BeginValue;
                if (dict == "01")
                {
                }
                else if (dict == "02")
                {
                    whereSql = whereSql + (" and Inventory.isLaborCost=0 ");
                }
                else if (dict == "03")
                {
                    whereSql = whereSql + (" and Inventory.isLaborCost=1 ");
                }
            }
            sb.Append(whereSql);

            sb.Append(sqlResult.DataAuthSql);

            sb.Append(sqlResult.OrderBySql);
            return sb.ToString();

        }
        /// <summary>
        /// The base call must run first, because it creates the context that is cast and changed
        /// here.
        /// </summary>
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            base.InitReportSqlContext(c);
            ReportSqlContext rc = this.sqlContext as ReportSqlContext;
            rc.NoShowFields.Add("voucherID");
            rc.NoShowFields.Add("voucherDetailID");

            rc.DataAuthFieldMapping = GetDataAuthFieldMapping();

            return this.sqlContext;
        }
        /// <summary>
        /// The quotation detail table is the root entry marked "true". Inventory and Unit are left
        /// joins here, so quotation lines with no matching inventory or unit row stay in the
        /// result.
        /// </summary>
        protected override Dictionary<string, Dictionary<string, string>> GetLeftJoinDictionary()
        {
            Dictionary<string, Dictionary<string, string>> leftJoinDict = new Dictionary<string, Dictionary<string, string>>();

            leftJoinDict["SaleQuotationDetailDTO"] = ReportSqlBuilder.GetLeftTableMapping(
                "Sa_SaleQuotation_b", " from", "", "", "true");

            leftJoinDict["SaleQuotation"] = ReportSqlBuilder.GetLeftTableMapping(
                "SA_SaleQuotation", " Inner join ", "SaleQuotationDetailDTO", "SaleQuotationDetailDTO.idSaleQuotationDTO=SaleQuotation.id", "false");

            leftJoinDict["SaleQuotation_Customer"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Partner ", " left join ", "SaleQuotation", "SaleQuotation.idcustomer=SaleQuotation_Customer.id", "false");

            leftJoinDict["SaleQuotation_Customer_PartnerClass"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_PartnerClass ", " left join ", "SaleQuotation_Customer", "SaleQuotation_Customer.idpartnerclass=SaleQuotation_Customer_PartnerClass.id", "false");

            leftJoinDict["SaleQuotation_Customer_District"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_District ", " left join ", "SaleQuotation_Customer", "SaleQuotation_Customer.iddistrict=SaleQuotation_Customer_District.id", "false");

            leftJoinDict["SaleQuotation_Department"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Department ", " left join ", "SaleQuotation", "SaleQuotation.iddepartment=SaleQuotation_Department.id", "false");

            leftJoinDict["SaleQuotation_Clerk"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Person ", " left join ", "SaleQuotation", "SaleQuotation.idclerk=SaleQuotation_Clerk.id", "false");

            leftJoinDict["SaleQuotation_Currency"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Currency ", " left join ", "SaleQuotation", "SaleQuotation.idcurrency=SaleQuotation_Currency.id", "false");

            leftJoinDict["SaleQuotation_VoucherState"] = ReportSqlBuilder.GetLeftTableMapping(
                "eap_EnumItem ", "left join", "SaleQuotation", "SaleQuotation.voucherState=SaleQuotation_VoucherState.id", "False");

            leftJoinDict["Inventory"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Inventory ", "left join", "SaleQuotationDetailDTO", "SaleQuotationDetailDTO.idInventory=Inventory.id", "False");

            leftJoinDict["Inventory_InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_InventoryClass ", "left join", "Inventory", "Inventory.idinventoryclass=Inventory_InventoryClass.id", "False");

            leftJoinDict["Unit"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Unit ", "left join", "SaleQuotationDetailDTO", "SaleQuotationDetailDTO.idunit=Unit.id", "False");

            leftJoinDict["Unit2"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Unit ", "left join", "SaleQuotationDetailDTO", "SaleQuotationDetailDTO.idunit2=Unit2.id", "False");

            // This key was assigned earlier with the same table and condition; this later
            // assignment replaces that entry.
            leftJoinDict["SaleQuotation_Department"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Department ", "left join", "SaleQuotation", "SaleQuotation.iddepartment=SaleQuotation_Department.id", "False");

            leftJoinDict["SaleQuotation_Customer_SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Department ", "left join", "SaleQuotation_Customer", "SaleQuotation_Customer.idSaleDepartment=SaleQuotation_Customer_SaleDepartment.id", "False");

            leftJoinDict["SaleQuotation_Customer_SaleMan"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Person ", "left join", "SaleQuotation_Customer", "SaleQuotation_Customer.idSaleMan=SaleQuotation_Customer_SaleMan.id", "False");

            leftJoinDict["SaleQuotation_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_MarketingOrgan ", " Inner join ", "SaleQuotation", "SaleQuotation.IdmarketingOrgan=SaleQuotation_MarketingOrgan.id", "false");

            leftJoinDict["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping(
                 "SM_VoucherType ", " left join ", "SaleQuotationDetailDTO", "SaleQuotationDetailDTO.idsourcevouchertype=SourceVoucherType.id", "false");


            leftJoinDict["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping(
              "AA_ProjectClass ", " left join ", "Project", "Project.idClass=Project_ProjectClass.id", "false");
            leftJoinDict["Project"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Project ", " left join ", "SaleQuotationDetailDTO", "SaleQuotationDetailDTO.idproject=Project.id", "false");

            leftJoinDict["Brand"] = ReportSqlBuilder.GetLeftTableMapping(
                "(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");
            // TransactionFlag uses enum items filtered by a fixed enum id, joined to the header
            // transactionFlag column.
            leftJoinDict["TransactionFlag"] = ReportSqlBuilder.GetLeftTableMapping(
              "(select * from eap_EnumItem where idEnum='f084d6ad-7621-4194-b5b4-a267eef03d6b')", " left join ", "SaleQuotation", "TransactionFlag.ID=SaleQuotation.transactionFlag", "false");
            leftJoinDict["CustomerType"] = ReportSqlBuilder.GetLeftTableMapping(
                 "eap_EnumItem ", " left join ", "SaleQuotation_Customer", "SaleQuotation_Customer.CustomerType=CustomerType.id", "false");


            return leftJoinDict;
        }



        /// <summary>
        ///  排除数据权限。销售报价单中数据权限只针对主表字段，所以需排除掉子表字段。
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // There is no warehouse entry here, and PartnerDTO covers only the quotation customer.
            // Inventory and project point at detail-line columns, the rest at header columns.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["DepartmentDTO"] = "SaleQuotation.iddepartment";
            dict["InventoryDTO"] = "SaleQuotationDetailDTO.idinventory";
            dict["PersonDTO"] = "SaleQuotation.idclerk";
            dict["PartnerDTO"] = "SaleQuotation.idcustomer";
            dict["UserDTO"] = "SaleQuotation.makerId";
            dict["ProjectDTO"] = "SaleQuotationDetailDTO.idproject";
            return dict;
        }

    }
}
