/*
 * Builds the SQL text for the purchase requisition detail report. The base report template drives
 * the steps. InitReportSqlContext attaches the data-permission column mapping to the shared
 * sqlContext. GetLeftJoinDictionary declares every table alias the report can join, each chained
 * from the requisition line table. GetReportSql then puts together the select, join, where,
 * data-permission and order-by fragments. It adds extra joins and filters for the labor-cost
 * choice and the store choice. For associated searches it swaps the normal filter for a list of
 * line ids.
 */
using Ufida.T.BAP.BusinessInterface.ReportBuilder;
using Ufida.T.BAP.BusinessApplication.ExportService;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Util;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using System.Text;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.EAP.Aop;

namespace Ufida.T.PU.Report.Service
{
    /// <summary>
    /// 采购请购单明细查询
    /// </summary>
    public class PuchaseRequisitionDetailRPT : DetailReportTemplateBase
    {
        /// <summary>
        /// The fragments are appended in this fixed order: select and join text, the extra joins,
        /// the where text, then the data-permission and order-by text. Changing the order would
        /// yield invalid SQL.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder str = new StringBuilder("select ");
            str.Append(sqlResult.SelectSql);
            str.Append(sqlResult.JoinSql);

            // When the search plan has no IsLaborCost item, the value is empty, so neither
            // labor-cost branch below applies.
            string strIsLaborCost = sqlContext.SearchPlanInfo.SearchPlanItems["IsLaborCost"] == null ? string.Empty : sqlContext.SearchPlanInfo.SearchPlanItems["IsLaborCost"].BeginValue;
            // Only "02" and "03" need Inventory, because the filters added further down reference
            // Inventory.IsLaborCost. The join is still added in associated searches, even though
            // those searches skip the filter.
            if (strIsLaborCost == "02" || strIsLaborCost == "03")
            {
                // The join is skipped when the selected columns already brought in the Inventory
                // alias, which avoids declaring the same alias twice.
                if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Inventory"))
                {
                    str.Append(" inner join AA_Inventory as Inventory on Inventory.id=PurchaseRequisition_b.idinventory ");
                }
            }
            //门店
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("PurchaseRequisition_MarketingOrgan"))
            {
                // This ensures the store alias exists for GetChildMarketingOrganSql further down.
                // It joins AA_MarketingOrgan_Ext, whereas the alias map below registers
                // AA_MarketingOrgan for the same alias.
                str.Append(" left join AA_MarketingOrgan_Ext as PurchaseRequisition_MarketingOrgan on PurchaseRequisition.idmarketingOrgan=PurchaseRequisition_MarketingOrgan.id");
            }
            string strWhere = string.Empty;
            //添加关联查询
            if (sqlContext.ReportSearchType == ReportSearchType.AssociateDetail || sqlContext.ReportSearchType == ReportSearchType.AssociateOver)
            {
                // Associated searches replace the whole generated where text with a subquery of
                // requisition line ids, so the labor-cost and store filters are not applied.
                IReportAssociate bll = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;
                // ReportName must be set from the SourceReportName query parameter before
                // ExecuteAssociate runs, since that call receives the same queryContext.
                this.queryContext.ReportName = sqlContext.QueryString["SourceReportName"];
                strWhere = " where PurchaseRequisition_b.id in (" + bll.ExecuteAssociate(this.queryContext).DetailIDSql + ")";
            }
            else
            {
                // The appended conditions begin with "and", so WhereSql is expected to already
                // hold a where clause. For example, "03" turns WhereSql into WhereSql + " and
                // Inventory.IsLaborCost=1 ".
                strWhere = sqlResult.WhereSql;
                if (strIsLaborCost == "02")
                {
                    strWhere += " and Inventory.IsLaborCost=0 ";
                }
                else if (strIsLaborCost == "03")
                {
                    strWhere += " and Inventory.IsLaborCost=1 ";
                }
            }
            // 门店
            if (sqlContext.ReportSearchType != ReportSearchType.AssociateDetail && sqlContext.ReportSearchType != ReportSearchType.AssociateOver)
            {
                // The requisition's store column and the store alias joined above are passed in,
                // and the helper returns the where text rewritten with the store condition.
                string condit2 = "PurchaseRequisition.IdmarketingOrgan";
                strWhere = ReportHelperUtil.GetChildMarketingOrganSql(condit2, strWhere, this.sqlContext.SearchPlanInfo, "PurchaseRequisition_MarketingOrgan");
            }
            str.Append(strWhere);
            // Data-permission text follows the where text directly, and order-by comes last.
            str.Append(sqlResult.DataAuthSql);
            str.Append(sqlResult.OrderBySql);
            return str.ToString();
        }

        /// <summary>
        /// Relies on base.InitReportSqlContext having filled the inherited sqlContext field. Its
        /// return value is ignored, and the field itself is re-typed instead.
        /// </summary>
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            base.InitReportSqlContext(c);
            this.sqlContext = sqlContext as DetailReportSqlContext;
            // The data-permission mapping has to be on the context before the SQL is built,
            // because the data-permission text appended in GetReportSql depends on it.
            this.sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();

            return this.sqlContext;
        }


        /// <summary>
        /// 获取报表的所有关联表
        /// </summary>
        /// <returns>Dictionary</returns>
        protected override Dictionary<string, Dictionary<string, string>> GetLeftJoinDictionary()
        {
            // Each key is a table alias. Each value comes from GetLeftTableMapping, called with
            // the table source, the join keyword, the parent alias, the on condition and a flag.
            // PurchaseRequisition_b is the only entry using " from" with the flag "true", which
            // makes it the root every chain starts from. For example, VendorClass hangs off
            // Vendor, which hangs off PurchaseRequisition_b.
            Dictionary<string, Dictionary<string, string>> aliasNamesbyTableName = new Dictionary<string, Dictionary<string, string>>();
            //请购单子表
            aliasNamesbyTableName["PurchaseRequisition_b"] = ReportSqlBuilder.GetLeftTableMapping("Pu_PurchaseRequisition_b", " from", "", "", "true");
            //请购单
            aliasNamesbyTableName["PurchaseRequisition"] = ReportSqlBuilder.GetLeftTableMapping("Pu_PurchaseRequisition ", " inner join ", "PurchaseRequisition_b", "PurchaseRequisition_b.idPurchaseRequisitionDTO=PurchaseRequisition.id", "false");
            //存货档案
            aliasNamesbyTableName["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "PurchaseRequisition_b", "PurchaseRequisition_b.idinventory=Inventory.id", "false");
            //存货分类
            aliasNamesbyTableName["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");
            //供应商
            aliasNamesbyTableName["Vendor"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "PurchaseRequisition_b", "PurchaseRequisition_b.idsuggpartner=Vendor.id", "false");
            //供应商分类
            aliasNamesbyTableName["VendorClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Vendor", "Vendor.idpartnerClass=VendorClass.id", "false");
            //相关部门
            aliasNamesbyTableName["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department  ", " left join ", "PurchaseRequisition", "PurchaseRequisition.iddepartment=Department.id", "false");
            //供应商地区
            aliasNamesbyTableName["PartnerDistrict"] = ReportSqlBuilder.GetLeftTableMapping("AA_District  ", " left join ", "Vendor", "Vendor.iddistrict=PartnerDistrict.id", "false");
            //币种
            aliasNamesbyTableName["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "PurchaseRequisition", "PurchaseRequisition.idcurrency=Currency.id", "false");
            //项目
            aliasNamesbyTableName["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "PurchaseRequisition_b", "PurchaseRequisition_b.idproject=Project.id", "false");
            //职员
            aliasNamesbyTableName["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "PurchaseRequisition", "PurchaseRequisition.idrequisitionperson=Clerk.id", "false");
            //供应商业务员
            aliasNamesbyTableName["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "Vendor", "Vendor.idSaleMan=SaleMan.id", "false");
            //供应商销售部门
            aliasNamesbyTableName["SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department  ", " left join ", "Vendor", "Vendor.Idsaledepartment=SaleDepartment.id", "false");
            //计量单位
            aliasNamesbyTableName["Unit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "PurchaseRequisition_b", "PurchaseRequisition_b.idunit=Unit.id", "false");
            //计量单位（辅计量单位）
            aliasNamesbyTableName["Unit2"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "PurchaseRequisition_b", "PurchaseRequisition_b.idunit2=Unit2.id", "false");
            //单据类型(主表)
            aliasNamesbyTableName["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType ", " left join ", "PurchaseRequisition", "PurchaseRequisition.idVoucherType=VoucherType.id", "false");
            //源头单据类型
            aliasNamesbyTableName["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType ", " left join ", "PurchaseRequisition_b", "PurchaseRequisition_b.idSourceVoucherType=SourceVoucherType.id", "false");
            //业务类型
            aliasNamesbyTableName["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "PurchaseRequisition", "PurchaseRequisition.idbusinesstype=BusinessType.id", "false");
            //发票类型
            aliasNamesbyTableName["InvoiceType"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='D1FB2FC6-D213-4FDC-A9CB-BBEB0934040A' )  ", " left join ", "PurchaseRequisition", "PurchaseRequisition.invoiceType=InvoiceType.id", "false");
            //业务状态
            aliasNamesbyTableName["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "PurchaseRequisition", "PurchaseRequisition.VoucherState=State.id", "false");
            //核销状态
            aliasNamesbyTableName["AccountState"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='C536E71C-9021-48C1-B217-E2B8523E1E8E'  )  ", " left join ", "PurchaseRequisition", "PurchaseRequisition.AccountState=AccountState.id", "false");
            //品牌
            aliasNamesbyTableName["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");
            //项目分类
            aliasNamesbyTableName["ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass", "left join", "Project", "project.idclass=ProjectClass.id", "false");
            //采购请购单门市
            aliasNamesbyTableName["PurchaseRequisition_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan", "left join", "PurchaseRequisition", "PurchaseRequisition.idmarketingOrgan=PurchaseRequisition_MarketingOrgan.id", "false");
            //客户类别
            aliasNamesbyTableName["CustomerType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "Vendor", "Vendor.CustomerType=CustomerType.id", "false");
            // The keys returned here are the aliases that GetReportSql checks through
            // CurrentLeftTablesCollection.
            return aliasNamesbyTableName;
        }

        /// <summary>
        /// 获取报表的数据权限字段的一个映射
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Maps data-permission object names to the report columns they filter on. A new
            // dictionary is built on each call, and InitReportSqlContext stores it on sqlContext.
            Dictionary<string, string> mapping = new Dictionary<string, string>();
            // Vendor permission filters on the suggested partner stored on each requisition line,
            // not on the header.
            mapping["PartnerDTO"] = "PurchaseRequisition_b.idsuggpartner";
            mapping["DepartmentDTO"] = "PurchaseRequisition.iddepartment";
            mapping["PersonDTO"] = "PurchaseRequisition.idrequisitionperson";
            mapping["InventoryDTO"] = "PurchaseRequisition_b.idinventory";
            // User permission filters on the requisition maker column of the header.
            mapping["UserDTO"] = "PurchaseRequisition.makerid";
            mapping["ProjectDTO"] = "PurchaseRequisition_b.idproject";
            return mapping;
        }
    }
}
