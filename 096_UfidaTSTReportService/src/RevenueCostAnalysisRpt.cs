/*
 * Builds the SQL setup for a report that compares stock-issue records with the sale-delivery lines
 * they feed and with any sale-invoice lines sourced from them. InitReportSqlContext creates the
 * context from the query, then attaches three things: the table-join map from
 * RDRecord_With_SaleDelivery_DeliveryAccount, the permission-column map from
 * GetRdRecordDataAuthFieldMapping, and computed SQL columns. Those columns split quantities and
 * amounts into before-period and in-period buckets using {$BeginDate} and {$EndDate} tokens.
 * ExecuteAssociate builds a separate context with another join map. It rewrites that context's
 * WHERE text from stock-record names to delivery-detail names, giving a query that returns
 * delivery-detail ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Execution;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using UFReportSqlBuilder = Ufida.T.BAP.Util.ReportSqlBuilder;
using Ufida.T.BAP.Data;
using Ufida.T.EAP.QueryExt.DTO;


namespace Ufida.T.ST.Report.Service
{
    public partial class RevenueCostAnalysisRpt : ExecutionReportTemplateBase, IReportAssociate
    {
        #region ->InitReportSqlContext
        /// <summary>
        /// Fills the report's sqlContext field and returns it. The context must be generated first,
        /// because every later step sets members on it. Each SpecialFields entry maps a report
        /// column name to a SQL expression that uses the join aliases from the join map. The
        /// expressions hold {$BeginDate} and {$EndDate} tokens rather than literal dates.
        /// </summary>
        protected override ExecutionReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            sqlContext = new ExecutionReportSqlContextBuilder(c).GenerateReportSqlContext();

            // Every alias used by the expressions below (RDRecord, RDRecord_b, SaleDelivery,
            // SaleDelivery_b, SaleInvoice, SaleInvoice_b) is defined in this map. Dropping an
            // entry from the map leaves those expressions pointing at an undefined alias.
            sqlContext.FieldsAndLeftTablesMappingInfo = RDRecord_With_SaleDelivery_DeliveryAccount();

            // Permission filters are applied to stock-record columns, not to delivery columns.
            sqlContext.DataAuthFieldMapping = GetRdRecordDataAuthFieldMapping();

            // Both branches set the same value, so every report type gets custom ordering.
            if (sqlContext.ReportType == Ufida.T.EAP.ReportModel.ReportType.OrdinaryReport)
            {
                sqlContext.IsCustomizeOrder = true;//去掉动态排序
            }
            else
            {
                sqlContext.IsCustomizeOrder = true;//去掉动态排序
            }

            //20151229 发货
            sqlContext.SpecialFields.Add("PrevSaleDeliveryBaseQuantity", "( CASE WHEN SaleDelivery.voucherdate < {$BeginDate}\r\n               THEN ISNULL(SaleDelivery_b.BaseQuantity,0)\r\n               ELSE NULL\r\n          END )");

            // Before-period delivery discount amount, computed the same way as the before-period
            // quantity above it. A delivery dated before BeginDate gives its line's amount, with
            // NULL read as 0. Any other row gives NULL rather than 0, so SUM skips it, and a group
            // made only of such rows totals NULL.
            sqlContext.SpecialFields.Add("PrevSaleDeliveryOrigDiscountAmount", "( CASE WHEN SaleDelivery.voucherdate < {$BeginDate}\r\n               THEN ISNULL(SaleDelivery_b.DiscountAmount,0)\r\n               ELSE NULL\r\n          END )");

            //发出
            sqlContext.SpecialFields.Add("PrevInvoiceBaseQuantity", "(case  when SaleInvoice.voucherdate < {$BeginDate} then ISNULL(SaleInvoice_b.BaseQuantity,0) else 0 end)");

            // Unlike the delivery columns, the invoice columns fall back to 0. SaleInvoice is
            // left-joined, so a stock line with no invoice has a NULL voucherdate, the comparison
            // is not true, and the ELSE branch yields 0. The discount amount here is not wrapped
            // in ISNULL, so a NULL stored amount stays NULL.
            sqlContext.SpecialFields.Add("PrevnvoiceOrigDiscountAmount", "(case  when SaleInvoice.voucherdate < {$BeginDate} then SaleInvoice_b.origDiscountAmount else 0 end)");


            // Applies only to stock records dated before BeginDate; other records give NULL. The
            // quantity adds two mutually exclusive cases: delivery inside the period, and delivery
            // before it. Example: record before BeginDate, delivery in period with quantity 5
            // gives 5 + 0 = 5. The same record with a delivery after EndDate gives 0 + 0 = 0.
            sqlContext.SpecialFields.Add("PrevDispatchBaseQuantity", "( CASE WHEN RDRecord.voucherdate < {$BeginDate}\r\n               THEN (\r\n\t\t\t\t\t\t( CASE WHEN SaleDelivery.voucherdate BETWEEN {$BeginDate} AND {$EndDate}\r\n\t\t\t\t\t\t\t   THEN ISNULL(SaleDelivery_b.BaseQuantity,0)\r\n\t\t\t\t\t\t\t   ELSE 0\r\n\t\t\t\t          END)\r\n\t\t\t\t         +\r\n\t\t\t\t         ( CASE WHEN SaleDelivery.voucherdate < {$BeginDate}\r\n\t\t\t\t\t\t\t\tTHEN ISNULL(SaleDelivery_b.BaseQuantity,0)\r\n\t\t\t\t\t\t\t\tELSE 0\r\n\t\t\t\t\t\t   END )\r\n                     )\r\n               ELSE NULL\r\n          END )");


            // Same quantity rule as PrevDispatchBaseQuantity, multiplied by the stock line's
            // basePrice (NULL read as 0) and rounded to 2 decimals. Example: 5 × 12.345 = 61.725,
            // which rounds to 61.73.
            sqlContext.SpecialFields.Add("PrevDispatchOrigAmount", " round( ( CASE WHEN RDRecord.voucherdate < {$BeginDate}\r\n               THEN (\r\n\t\t\t\t\t\t( CASE WHEN SaleDelivery.voucherdate BETWEEN {$BeginDate} AND {$EndDate}\r\n\t\t\t\t\t\t\t   THEN ISNULL(SaleDelivery_b.BaseQuantity,0)\r\n\t\t\t\t\t\t\t   ELSE 0\r\n\t\t\t\t          END)\r\n\t\t\t\t         +\r\n\t\t\t\t         ( CASE WHEN SaleDelivery.voucherdate < {$BeginDate}\r\n\t\t\t\t\t\t\t\tTHEN ISNULL(SaleDelivery_b.BaseQuantity,0)\r\n\t\t\t\t\t\t\t\tELSE 0\r\n\t\t\t\t\t\t   END )\r\n                     )*ISNULL(RDRecord_b.basePrice,0)\r\n               ELSE NULL\r\n          END ),2)");


            // BETWEEN includes both BeginDate and EndDate. A delivery outside that range gives
            // NULL.
            sqlContext.SpecialFields.Add("CurSaleDeliveryBaseQuantity", "( CASE WHEN SaleDelivery.voucherdate BETWEEN {$BeginDate}\r\n                                                                                                               AND     {$EndDate}\r\n                                                                                 THEN ISNULL(SaleDelivery_b.BaseQuantity,0)\r\n                                                                                 ELSE NULL\r\n                                                                            END )");

            sqlContext.SpecialFields.Add("CurSaleDeliveryOrigDiscountAmount", "( CASE WHEN SaleDelivery.voucherdate BETWEEN {$BeginDate}\r\n                                                                                                                     AND     {$EndDate}\r\n                                                                                       THEN ISNULL(SaleDelivery_b.DiscountAmount,0)\r\n                                                                                       ELSE NULL\r\n                                                                                  END )");

            //发出
            sqlContext.SpecialFields.Add("CurInvoiceBaseQuantity", "(case  when SaleInvoice.voucherdate between {$BeginDate} and {$EndDate} then ISNULL(SaleInvoice_b.BaseQuantity,0) else 0 end)");

            // In-period invoice amount, with 0 rather than NULL for rows outside the period or
            // without an invoice.
            sqlContext.SpecialFields.Add("CurInvoiceOrigDiscountAmount", "(case  when SaleInvoice.voucherdate between {$BeginDate} and {$EndDate} then SaleInvoice_b.origDiscountAmount else 0 end)");

            // Stock record in period and delivery in period gives the delivery quantity. Stock
            // record in period with the delivery outside gives 0. Stock record outside the period
            // gives NULL.
            sqlContext.SpecialFields.Add("CurDispatchBaseQuantity", "( CASE WHEN RDRecord.voucherdate BETWEEN {$BeginDate} AND {$EndDate}\r\n               THEN ( \r\n\t\t\t\t\t\tCASE WHEN SaleDelivery.voucherdate BETWEEN {$BeginDate} AND {$EndDate}\r\n\t\t\t\t\t\t\t THEN ISNULL(SaleDelivery_b.BaseQuantity,0)\r\n\t\t\t\t\t\t\t ELSE 0\r\n\t\t\t\t\t    END )\r\n               ELSE NULL\r\n          END )");

            // The in-period dispatch quantity times basePrice, rounded to 2 decimals. Rows whose
            // stock record is outside the period stay NULL.
            sqlContext.SpecialFields.Add("CurDispatchOrigAmount", " round(( CASE WHEN RDRecord.voucherdate BETWEEN {$BeginDate} AND {$EndDate}\r\n               THEN \r\n\t\t\t\t\tISNULL( ( CASE WHEN SaleDelivery.voucherdate BETWEEN {$BeginDate} AND {$EndDate}\r\n\t\t\t\t\t\t\t\t   THEN ISNULL(SaleDelivery_b.BaseQuantity,0)\r\n\t\t\t\t\t\t\t       ELSE 0\r\n\t\t\t\t\t\t\t  END )\r\n\t\t\t\t\t\t  ,0)*ISNULL(RDRecord_b.basePrice,0)\r\n               ELSE NULL\r\n          END ),2)");

            //发出:成本数量、成本原币金额
            sqlContext.SpecialFields.Add("CurDispatchCurCostedQuantity", "( CASE WHEN RDRecord.voucherdate BETWEEN {$BeginDate}\r\n                                         AND     {$EndDate} \r\n               THEN ( CASE WHEN SaleDelivery.voucherdate BETWEEN {$BeginDate}\r\n                                                         AND  {$EndDate}\r\n                           THEN ISNULL(SaleDelivery_b.BaseQuantity, 0) \r\n                           ELSE NULL\r\n                      END )\r\n               ELSE NULL\r\n          END )");
            // Unlike CurDispatchBaseQuantity, both levels fall back to NULL, so a delivery outside
            // the period gives NULL instead of 0. The quantity × basePrice product is formed
            // before ROUND is applied to 2 decimals.
            sqlContext.SpecialFields.Add("CurDispatchCurCostedAmount", " round( ( CASE WHEN RDRecord.voucherdate BETWEEN {$BeginDate}\r\n                                         AND     {$EndDate}\r\n               THEN ( CASE WHEN SaleDelivery.voucherdate BETWEEN {$BeginDate}\r\n                                                         AND  {$EndDate}\r\n                           THEN ISNULL(SaleDelivery_b.BaseQuantity, 0) * ISNULL(RDRecord_b.basePrice,0)\r\n                           ELSE NULL\r\n                      END )\r\n               ELSE NULL\r\n          END ),2)");
            // Stock record before BeginDate, delivery inside the period. This differs from
            // PrevDispatchBaseQuantity, which also counts deliveries dated before BeginDate.
            sqlContext.SpecialFields.Add("PrevDispatchCurCostedQuantity", "( CASE WHEN RDRecord.voucherdate < {$BeginDate}\r\n               THEN ( CASE WHEN SaleDelivery.voucherdate BETWEEN {$BeginDate}\r\n                                                         AND  {$EndDate}\r\n                           THEN ISNULL(SaleDelivery_b.BaseQuantity,0)\r\n                           ELSE NULL\r\n                      END )\r\n               ELSE NULL\r\n          END )");
            // Amount counterpart of PrevDispatchCurCostedQuantity: quantity × basePrice, rounded
            // to 2 decimals, NULL outside the date conditions.
            sqlContext.SpecialFields.Add("PrevDispatchCurCostedAmount", "Round(( CASE WHEN RDRecord.voucherdate < {$BeginDate}\r\n               THEN ( CASE WHEN SaleDelivery.voucherdate BETWEEN {$BeginDate}\r\n                                                         AND  {$EndDate}\r\n                           THEN ISNULL(SaleDelivery_b.BaseQuantity,0)*ISNULL(RDRecord_b.basePrice,0)\r\n                           ELSE NULL\r\n                      END )\r\n               ELSE NULL\r\n          END ),2)");

            //2015-02-12 发出: 未核算数量、未核算金额
            sqlContext.SpecialFields.Add("CurDispatchCurUnCostedQuantity", "cast( 0 as decimal(38,14))");
            // Both uncosted columns are constant zeros cast to decimal(38,14), so they exist with
            // a numeric type and never carry data.
            sqlContext.SpecialFields.Add("CurDispatchCurUnCostedAmount", "cast( 0 as decimal(38,14))");

            //发出替换20120808
            sqlContext.SpecialFields.Add("CurDispatchCurRevenueQuantity", "( CASE WHEN RDRecord.voucherdate < {$EndDate}\r\n               THEN ( \r\n\t\t\t\t\t\tCASE WHEN SaleDelivery.voucherdate BETWEEN {$BeginDate} AND {$EndDate}\r\n\t\t\t\t\t\t\t THEN ISNULL(SaleDelivery_b.BaseQuantity,0)\r\n\t\t\t\t\t\t\t ELSE 0\r\n\t\t\t\t\t    END )\r\n               ELSE NULL\r\n          END )");
            // The outer test is a strict < EndDate, not BETWEEN. Stock records dated before
            // BeginDate are therefore included, and a record dated exactly at EndDate gives NULL.
            // Revenue takes the delivery line's DiscountAmount when the delivery falls inside the
            // period, otherwise 0.
            sqlContext.SpecialFields.Add("CurDispatchCurRevenueAmount", "( CASE WHEN RDRecord.voucherdate < {$EndDate}\r\n               THEN (\r\n\t\t\t\t\t    CASE WHEN SaleDelivery.voucherdate BETWEEN {$BeginDate} AND {$EndDate}\r\n\t\t\t\t\t\t\t THEN ISNULL(SaleDelivery_b.DiscountAmount,0)\r\n\t\t\t\t\t\t\t ELSE 0\r\n\t\t\t\t\t\tEND )\r\n               ELSE NULL\r\n          END )");

            //20130808 销售发货单替换
            sqlContext.SpecialFields.Add("PrevSaleDeliveryCurRevenueQuantity", "cast( 0 as decimal(38,14))");

            // Constant decimal zero, the same as the other placeholder revenue columns next to it.
            sqlContext.SpecialFields.Add("PrevSaleDeliveryCurRevenueAmount", "cast( 0 as decimal(38,14))");

            sqlContext.SpecialFields.Add("CurSaleDeliveryCurUnRevenueQuantity", "cast( 0 as decimal(38,14))");

            // Constant decimal zero for the in-period delivery amount not yet recognised as
            // revenue.
            sqlContext.SpecialFields.Add("CurSaleDeliveryCurUnRevenueAmount", "cast( 0 as decimal(38,14))");

            // Returns the same object that was stored in the sqlContext field.
            return sqlContext;

        }
        #endregion

        #region 销售发出的数据权限过滤字段对应的列
        /// <summary>
        /// 销售发出的数据权限过滤字段对应的列
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetRdRecordDataAuthFieldMapping()
        {
            // Keys are permission DTO names; values are column expressions qualified by the
            // RDRecord and RDRecord_b aliases, which the join map must define. A new dictionary is
            // built on each call, so a caller may change it without affecting later calls.
            Dictionary<string, string> DataAuthFieldMapping = new Dictionary<string, string>();

            DataAuthFieldMapping["DepartmentDTO"] = "RDRecord.iddepartment";
            DataAuthFieldMapping["PersonDTO"] = "RDRecord.idclerk";
            DataAuthFieldMapping["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            DataAuthFieldMapping["PartnerDTO"] = "RDRecord.idpartner";
            DataAuthFieldMapping["InventoryDTO"] = "RDRecord_b.idinventory";
            DataAuthFieldMapping["ProjectDTO"] = "RDRecord_b.idproject";

            return DataAuthFieldMapping;
        }
        #endregion

        #region 已发货未开票的数据权限过滤字段对应的列
        /// <summary>
        /// Parallel permission map over SaleDelivery and SaleDelivery_b columns. It only fits a
        /// join map that defines those two aliases.
        /// </summary>
        public static Dictionary<string, string> GetSaleDeliveryDataAuthFieldMapping()
        {
            Dictionary<string, string> DataAuthFieldMapping = new Dictionary<string, string>();

            DataAuthFieldMapping["DepartmentDTO"] = "SaleDelivery.iddepartment";
            DataAuthFieldMapping["PersonDTO"] = "SaleDelivery.idclerk";
            // The partner permission maps to two columns, the customer and the settlement
            // customer, written as one comma-separated string.
            DataAuthFieldMapping["PartnerDTO"] = "SaleDelivery.idcustomer,SaleDelivery.idSettleCustomer";
            DataAuthFieldMapping["WarehouseDTO"] = "SaleDelivery_b.idwarehouse";
            DataAuthFieldMapping["InventoryDTO"] = "SaleDelivery_b.idinventory";
            DataAuthFieldMapping["ProjectDTO"] = "SaleDelivery_b.idproject";

            return DataAuthFieldMapping;
        }
        #endregion

        #region ->ExecuteAssociate
        /// <summary>
        /// Produces the SQL that selects delivery-detail ids matching the report's current filter.
        /// It does not add computed columns or a permission map to its context.
        /// </summary>
        public ReportAssociateResult ExecuteAssociate(Ufida.T.BAP.Base.Report.ReportQueryContext c)
        {
            // Uses the plain ReportSqlContext builder rather than the execution builder used by
            // InitReportSqlContext.
            Ufida.T.BAP.BusinessApplication.Report.ReportSqlContext sqlContext = new ReportSqlContextBuilder<ReportSqlContext>(c).GenerateReportSqlContext();

            sqlContext.FieldsAndLeftTablesMappingInfo = RDRecord_No_SaleDelivery_DeliveryAccount();


            // The WHERE text is built with stock-record names and then renamed to delivery names
            // by ordinal, case-sensitive Replace calls. Order matters. ST_RDRecord is replaced
            // first, which also turns ST_RDRecord_b into Sa_SaleDelivery_b.
            // RDRecord_b.idRDRecordDTO must be replaced before the general RDRecord_b. rewrite;
            // otherwise it would become SaleDeliveryDetailDTO.idRDRecordDTO and never match. The
            // voucher-type condition is removed only when its text matches exactly.
            String where = ReportSqlBuilder.GetWhereSql(sqlContext);

            where = where.Replace("ST_RDRecord", "Sa_SaleDelivery");
            where = where.Replace("RDRecord_b.idRDRecordDTO", "SaleDeliveryDetailDTO.idSaleDeliveryDTO");
            where = where.Replace("and isNull(cast(RDRecord.idVoucherType as varchar(100)),'') = ''", "");
            where = where.Replace("RDRecord.Code", "SaleDelivery.Code");
            where = where.Replace("RDRecord_b.", "SaleDeliveryDetailDTO.");
            where = where.Replace("RDRecord.idpartner=", "SaleDelivery.idcustomer=");

            // The FROM clause declares only the SaleDeliveryDetailDTO alias, which is the target
            // of the replacements above. The rewritten WHERE text is appended directly after it.
            string sqlText = " select id from SA_SaleDelivery_b SaleDeliveryDetailDTO " + where;

            // Only DetailIDSql is set on the result.
            return new ReportAssociateResult() { DetailIDSql = sqlText };

        }
        #endregion

        #region XML
        /// <summary>
        /// Join map keyed by alias. Each entry gives the table or subquery, the join keyword, the
        /// parent alias it hangs from, the ON condition, and a flag. Only the root RDRecord_b entry
        /// uses " from" and the flag "true". Inner joins drop stock lines with no matching row;
        /// left joins keep them with NULL columns.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> RDRecord_With_SaleDelivery_DeliveryAccount()
        {
            Dictionary<string, Dictionary<string, string>> FieldsAndLeftTablesMappingInfo = new Dictionary<string, Dictionary<string, string>>();

            FieldsAndLeftTablesMappingInfo["RDRecord_b"] = UFReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true");//表发货

            // Keeps stock records that have a fixed voucher-state id and one of two voucher-type
            // ids, and whose source type is either NULL or outside a three-id list. The same state
            // id is required of SaleDelivery and SaleInvoice.
            FieldsAndLeftTablesMappingInfo["RDRecord"] = UFReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "(RDRecord_b.idRDRecordDTO=RDRecord.id and RDRecord.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' and idvouchertype IN ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594') and (RDRecord.idsourcevouchertype is null or RDRecord.idsourcevouchertype NOT in ('BB007F33-C0F0-4A19-8588-1E0E314D1F56', '5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16','201720E7-82F9-4C1F-AEA9-0892A121EACD')))", "false");
            FieldsAndLeftTablesMappingInfo["BusinessType"] = UFReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false");
            // Warehouse, Inventory, Unit and InventoryBaseUnit are inner joins, so a stock line
            // missing any of them is left out of the report.
            FieldsAndLeftTablesMappingInfo["Warehouse"] = UFReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false");
            FieldsAndLeftTablesMappingInfo["DispatchStyle"] = UFReportSqlBuilder.GetLeftTableMapping("AA_RDStyle  ", " left join ", "RDRecord", "RDRecord.idRDStyle=DispatchStyle.id", "false");
            FieldsAndLeftTablesMappingInfo["Customer"] = UFReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "RDRecord", "RDRecord.idpartner=Customer.id", "false");
            FieldsAndLeftTablesMappingInfo["CustomerClass"] = UFReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Customer", "Customer.idpartnerClass=CustomerClass.id", "false");
            FieldsAndLeftTablesMappingInfo["RDDepartment"] = UFReportSqlBuilder.GetLeftTableMapping("AA_Department  ", " left join ", "RDRecord", "RDRecord.iddepartment=RDDepartment.id", "false");
            FieldsAndLeftTablesMappingInfo["RDClerk"] = UFReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=RDClerk.id", "false");
            FieldsAndLeftTablesMappingInfo["RDProject"] = UFReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDRecord_b", "RDRecord_b.idProject=RDProject.id", "false");
            FieldsAndLeftTablesMappingInfo["RDProjectClass"] = UFReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass  ", " left join ", "RDProject", "RDProject.idClass=RDProjectClass.id", "false");
            FieldsAndLeftTablesMappingInfo["SaleDepartment"] = UFReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "Customer", "Customer.IDSaledepartment=SaleDepartment.id", "false");
            FieldsAndLeftTablesMappingInfo["SaleMan"] = UFReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "Customer", "Customer.IDSaleman=SaleMan.id", "false");
            FieldsAndLeftTablesMappingInfo["Inventory"] = UFReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false");
            // Brand comes from enum items filtered by one enum id and is joined through
            // Inventory.productInfo.
            FieldsAndLeftTablesMappingInfo["Brand"] = UFReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37' )  ", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");
            FieldsAndLeftTablesMappingInfo["InventoryClass"] = UFReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "InventoryClass.id=Inventory.idInventoryClass", "false");
            FieldsAndLeftTablesMappingInfo["Unit"] = UFReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idunit=Unit.id", "false");
            // The second unit is optional, so it is left-joined while Unit is inner-joined.
            FieldsAndLeftTablesMappingInfo["Unit2"] = UFReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idUnit2=Unit2.id", "false");
            FieldsAndLeftTablesMappingInfo["InventoryBaseUnit"] = UFReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "Inventory", "Inventory.idunit=InventoryBaseUnit.id", "false");
            FieldsAndLeftTablesMappingInfo["Currency"] = UFReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "RDRecord", "RDRecord.idcurrency=Currency.id", "false");
            FieldsAndLeftTablesMappingInfo["VoucherType"] = UFReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false");
            FieldsAndLeftTablesMappingInfo["RD_MarketingOrgan"] = UFReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RD_MarketingOrgan.id", "false");

            //20100111 局部变更增加销售发货单的销售出库单的代码
            FieldsAndLeftTablesMappingInfo["SaleDeliverySRelation"] = UFReportSqlBuilder.GetLeftTableMapping("SA_SaleDeliverySourceRelation", " inner join ", "RDRecord_b", " (SaleDeliverySRelation.sourceVoucherDetailId=RDRecord_b.id and SaleDeliverySRelation.idsourcevouchertype IN ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594') )", "false");
            // The inner join through the source relation limits the report to stock lines linked
            // to a delivery with the fixed voucher state. Lines without such a delivery drop out
            // entirely.
            FieldsAndLeftTablesMappingInfo["SaleDelivery"] = UFReportSqlBuilder.GetLeftTableMapping("SA_SaleDelivery", " inner join ", "SaleDeliverySRelation", "( SaleDeliverySRelation.VoucherId=SaleDelivery.id AND SaleDelivery.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61')", "false");
            // The delivery detail joins from the relation row, not from SaleDelivery, through its
            // detail id.
            FieldsAndLeftTablesMappingInfo["SaleDelivery_b"] = UFReportSqlBuilder.GetLeftTableMapping("SA_SaleDelivery_b", " inner join ", "SaleDeliverySRelation", "SaleDeliverySRelation.idSaleDeliveryDetailDTO=SaleDelivery_b.id", "false");
            // Invoice type is looked up in the enum items of two enums through
            // SaleDelivery.invoiceType.
            FieldsAndLeftTablesMappingInfo["SaleInvoiceType"] = UFReportSqlBuilder.GetLeftTableMapping("(select id,name from eap_EnumItem where idEnum in('7864EAB3-C36C-4FF3-8CD3-144421143864','B79BCD7D-F20D-4F83-859B-72DBB068A027'))  ", " left join ", "SaleDelivery", " SaleDelivery.invoiceType=SaleInvoiceType.id", "false");
            // The SA-prefixed aliases join the same department, person and project tables a second
            // time, from the delivery side. This keeps them separate from the RD-prefixed aliases
            // on the stock-record side.
            FieldsAndLeftTablesMappingInfo["SADepartment"] = UFReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "SaleDelivery", "SaleDelivery.iddepartment=SADepartment.id", "false");
            FieldsAndLeftTablesMappingInfo["SAClerk"] = UFReportSqlBuilder.GetLeftTableMapping("AA_Person", " left join ", "SaleDelivery", "SaleDelivery.idClerk=SAClerk.id", "false");
            FieldsAndLeftTablesMappingInfo["SAProject"] = UFReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join ", "SaleDelivery_b", "SaleDelivery_b.IDProject=SAProject.id", "false");
            FieldsAndLeftTablesMappingInfo["SAProjectClass"] = UFReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass  ", " left join ", "SAProject", "SAProject.idClass=SAProjectClass.id", "false");


            // The invoice chain is all left joins, so stock lines with no invoice stay in the
            // report with NULL invoice columns, which the invoice expressions turn into 0. A stock
            // line matched by several invoice lines yields one row per invoice line.
            FieldsAndLeftTablesMappingInfo["SaleInvoiceSRelation"] = UFReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoiceSourceRelation ", " left join ", "RDRecord_b", "(SaleInvoiceSRelation.sourceVoucherDetailId=RDRecord_b.id and SaleInvoiceSRelation.idsourcevouchertype IN ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594') )", "false");
            FieldsAndLeftTablesMappingInfo["SaleInvoice"] = UFReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoice", " left join ", "SaleInvoiceSRelation", "(SaleInvoiceSRelation.voucherId=SaleInvoice.id  AND SaleInvoice.voucherState = 'CB61249F-8222-44E0-B177-61FBC108AB61' )", "false");
            FieldsAndLeftTablesMappingInfo["SaleInvoice_b"] = UFReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoice_b", " left join ", "SaleInvoiceSRelation", "SaleInvoiceSRelation.idSaleInvoiceDetailDTO=SaleInvoice_b.id ", "false");

            // A new map is built on each call.
            return FieldsAndLeftTablesMappingInfo;
        }

        #endregion

    }
}
