/*
 * Builds a sales dispatch execution report that sets stock-out detail lines against the sale
 * delivery lines and sale invoice lines sourced from them. It also answers drill-down requests
 * from that report. GetReportSql does the main work in two SQL stages. Stage one fills a first
 * temporary table from the framework's base SQL and three aggregated subqueries. Stage two adds
 * derived outstanding quantities and amounts into the table named by sqlContext.DbTempTableName.
 * InitReportSqlContext fills sqlContext, which GetReportSql and GetLeftJoinDictionary both read.
 * The sAAccount setting picks whether delivery or invoice figures drive the filters and settlement
 * columns. ExecuteAssociate uses the same join mapping to turn a clicked row or a filter into a
 * detail-id query.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Execution;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.Dal;
using Ufida.T.BAP.Util;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SCM.Base;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// Extends the framework's execution report template and overrides three steps: SQL generation,
    /// context setup and table creation. Through IReportAssociate it also returns detail-id SQL for
    /// linked reports. The three fields below are set by initializers, so an instance keeps the
    /// account setting and quantity precision read when it was constructed.
    /// </summary>
    public class SaleDispatchBilledExecuteRpt : ExecutionReportTemplateBase, IReportAssociate
    {
        /// <summary>
        /// Metadata setting read once per instance. Every `sAAccount == "0"` test sends the value
        /// "0" down the delivery-based branches; any other value, null included, takes the
        /// invoice-based else branches. The retail customer filters are the exception: they test
        /// for "0" on the delivery side and for "1" on the invoice side, so a value that is neither
        /// adds no retail filter at all.
        /// </summary>
        private string sAAccount = Ufida.T.BAP.BusinessApplication.SM.AlterMetaData.MetaDataProcessor.GetProperty("SA", "SAAccount");
        /// <summary>
        /// Unit key handed to SCMHelper in two places: building the sub-unit join inside both
        /// subqueries, and picking the inventory column that the ReportSubunitName and
        /// ReportSubunitPrice joins match on. One shared value keeps those joins pointing at the
        /// same unit column.
        /// </summary>
        private string DefaultUnit = "idUnitBySale";
        /// <summary>
        /// Captured once from the account and passed to every SCMHelper.GetReportSubQuantity call.
        /// That covers the select list, the delivery and invoice subqueries and the subquantity
        /// special field, so all sub-quantity expressions use the same precision.
        /// </summary>
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;

        /// <summary>
        /// Runs the report in two SQL stages and returns only a constant statement. Stage one
        /// appends these pieces in order: a column list chosen by report type and sAAccount, the
        /// framework's SelectSql, an INTO placeholder, JoinSql, three aggregated LEFT JOIN
        /// subqueries, fallback joins, and the WHERE text gathered in countCondition. That is
        /// executed into a TEMP_0_SA_ table. Stage two reads that table and writes every column
        /// plus a row index and the derived outstanding columns into sqlContext.DbTempTableName.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // Each column block appended below ends with a trailing comma because
            // sqlResult.SelectSql is appended right after it. Any block added or edited here must
            // keep that trailing comma or the statement breaks.
            StringBuilder tempStr = new StringBuilder(" SELECT ");

            //明细
            if (sqlContext.ReportType == ReportType.Detail)
            {
                // Detail mode selects raw columns per joined detail line. noSaleDeliveryQuantity
                // is the stock quantity minus the delivered quantity: 10 out with 6 delivered
                // gives 4. Invoice quantities drop the present part when the invoice view is
                // flagged present, so 10 invoiced with 2 present reports 8.
                // receiptSaleDeliveryBaseQuantityConvert chooses by unit. It takes the receipt
                // base quantity for single-unit inventory or a matching base unit. It takes the
                // receipt sub quantity when Unit.Changetype1 equals the fixed id. Otherwise it
                // takes base quantity divided by UnitPrice.rateOfExchange, e.g. 24 / 12 = 2.
                tempStr.Append(@"
                ISNULL(RDRecordView.saleOrderisPresent,0) as saleOrderIsPresent,
                SaleDeliveryView.isReceipt as isReceipt,
                ISNULL(SaleDeliveryView.receiptBaseQuantity,0) as receiptSaleDeliveryBaseQuantity,
                                ( SaleDeliveryView.receiptSubQuantity ) as receiptSaleDeliverySubQuantity,
                ISNULL(SaleDeliveryView.receiptQuantity,0) as receiptSaleDeliveryQuantity,
                SaleDeliveryView.stquantity as saleDeliveryQuantity,
                ( SaleDeliveryView.subQuantity ) as saleDeliverySubQuantity, 
                SaleDeliveryView.basequantity as saleDeliveryBaseQuantity,
                SaleDeliveryView.origTax as saleDeliveryOrigTax,
                SaleDeliveryView.origTaxAmount as saleDeliveryOrigTaxAmount,
                SaleDeliveryView.discountAmount as saleDeliveryAmount,
                SaleDeliveryView.tax as saleDeliveryTax,
                SaleDeliveryView.taxAmount as saleDeliveryTaxAmount,
                (RDRecordDetailDTO.quantity-ISNULL(SaleDeliveryView.stquantity,0)) as noSaleDeliveryQuantity,
                ( " + SCMHelper.GetReportSubQuantity(this.QuantityPrecision, "BaseUnit", "RDRecordDetailDTO.idbaseunit", "RDRecordDetailDTO.basequantity", "RDRecordDetailDTO.subQuantity") + @"
                -ISNULL(SaleDeliveryView.subQuantity,0) )  as noSaleDeliverySubQuantity,
                (ISNULL(RDRecordDetailDTO.basequantity, 0)-ISNULL(SaleDeliveryView.basequantity,0)) as noSaleDeliveryBaseQuantity,
                (CASE WHEN SaleInvoiceView.isPresent = 1 
                     THEN SaleInvoiceView.basequantity-ISNULL(SaleInvoiceView.presentBaseQuantity,0)
                     ELSE SaleInvoiceView.basequantity
                END) as saleInvoiceBaseQuantity,
                ( CASE WHEN SaleInvoiceView.isPresent = 1
                   THEN ( SaleInvoiceView.subQuantity  - ISNULL(SaleInvoiceView.presentSubQuantity, 0) )
                   ELSE ( ISNULL(SaleInvoiceView.subQuantity, 0) )
              END ) as saleInvoiceSubQuantity,
                (CASE WHEN SaleInvoiceView.isPresent = 1 
                     THEN SaleInvoiceView.stquantity-ISNULL(SaleInvoiceView.presentQuantity,0)
                     ELSE SaleInvoiceView.stquantity
                END) as saleInvoiceQuantity,
                SaleInvoiceView.origTax as saleInvoiceOrigTax,
                SaleInvoiceView.origTaxAmount as saleInvoiceOrigTaxAmount,
                SaleInvoiceView.discountAmount as saleInvoiceAmount,
                SaleInvoiceView.tax as saleInvoiceTax,
                SaleInvoiceView.taxAmount as saleInvoiceTaxAmount, 
                RDRecordDetailDTO.basequantity as baseRdquantity,
                basePrice as basePrice,
                origSalePrice as origSalePrice,
                origTaxSalePrice as origTaxSalePrice,
                salePrice as salePrice,
                taxsalePrice as taxsalePrice,
                origSaleAmount AS origSaleAmount,
                origTaxSaleAmount AS origTaxSaleAmount,
                saleAmount AS saleAmount,
                taxSaleAmount AS taxSaleAmount,
                SaleDeliveryView.origDiscountAmount as SaleDeliveryViewOrigDiscountAmount,
                (RDRecordDetailDTO.quantity-ISNULL(SaleDeliveryView.stquantity,0)) AS noSaleDeliveryBaseQuantityConvert ,
                ( CASE WHEN inventory.issingleunit = 1
                       THEN ( ISNULL(SaleDeliveryView.receiptBaseQuantity, 0) )
                       ELSE ( CASE WHEN Unit.Changetype1 = '176EAF90-D977-41A5-98AB-4FCADB4612D7'
                                   THEN ( CASE WHEN SaleDeliveryView.iDBaseUnit = RDRecordDetailDTO.idunit
                                               THEN ( ISNULL(SaleDeliveryView.receiptBaseQuantity,
                                                             0) )
                                               ELSE ( ISNULL(SaleDeliveryView.receiptSubQuantity,
                                                             0) )
                                          END )
                                   ELSE ( CASE WHEN SaleDeliveryView.idbaseunit = RDRecordDetailDTO.idunit
                                               THEN ( ISNULL(SaleDeliveryView.receiptBaseQuantity,
                                                             0) )
                                               ELSE ( ( ISNULL(SaleDeliveryView.receiptBaseQuantity,
                                                               0) ) / UnitPrice.rateOfExchange )
                                          END )
                              END )
                  END ) AS receiptSaleDeliveryBaseQuantityConvert ,
                ");
                // The two modes put different source columns under the same aliases, and the
                // stage-two formulas read those aliases. In mode "0",
                // saleDeliveryOrigDiscountAmount is the delivery discount amount,
                // saleInvoiceOrigDiscountAmount is the invoice tax-inclusive amount, and
                // origSettleAmount comes from the delivery view. The else block swaps these to the
                // delivery tax-inclusive amount, the invoice discount amount and the invoice
                // settled amount.
                if (sAAccount == "0")
                {

                    // Mode "0" exposes the delivery present flag as isPresent, plus present
                    // quantities and a converted present quantity that uses the same unit choice
                    // as the receipt conversion. It also exposes receiptBaseAmount, the sum of
                    // receipt base quantity times orig tax price built in the delivery subquery.
                    // The saaccount column is the literal 0.
                    tempStr.Append(@"
                        SaleDeliveryView.origDiscountAmount as  saleDeliveryOrigDiscountAmount,
                        SaleInvoiceView.origTaxAmount as saleInvoiceOrigDiscountAmount,
                        SaleDeliveryView.origSettleAmount as origSettleAmount,
                        0 as saaccount,
                        SaleDeliveryView.isPresent as isPresent,
                        ISNULL(SaleDeliveryView.presentBaseQuantity,0) as presentSaleDeliveryBaseQuantity,
                        ( SaleDeliveryView.presentSubQuantity ) as presentSaleDeliverySubQuantity,
                        ISNULL(SaleDeliveryView.presentQuantity,0) as presentSaleDeliveryQuantity,
                        ( CASE WHEN inventory.issingleunit = 1
                               THEN ( ISNULL(SaleDeliveryView.presentBaseQuantity, 0) )
                               ELSE ( CASE WHEN Unit.Changetype1 = '176EAF90-D977-41A5-98AB-4FCADB4612D7'
                                           THEN ( CASE WHEN SaleDeliveryView.iDBaseUnit = RDRecordDetailDTO.idunit
                                                       THEN ( ISNULL(SaleDeliveryView.presentBaseQuantity,
                                                                     0) )
                                                       ELSE ( ISNULL(SaleDeliveryView.presentSubQuantity,
                                                                     0) )
                                                  END )
                                           ELSE ( CASE WHEN SaleDeliveryView.idbaseunit = RDRecordDetailDTO.idunit
                                                       THEN ( ISNULL(SaleDeliveryView.presentBaseQuantity,
                                                                     0) )
                                                       ELSE ( ( ISNULL(SaleDeliveryView.presentBaseQuantity,
                                                                       0) ) / UnitPrice.rateOfExchange )
                                                  END )
                                      END )
                          END ) AS presentSaleDeliveryBaseQuantityConvert ,
                          ISNULL(SaleDeliveryView.receiptBaseAmount,0) as receiptBaseAmount,
                    ");
                }
                else
                {
                    // The other modes take present figures from both views under separate names,
                    // isSaleInvoicePresent and isSaleDeliveryPresent. The converted present
                    // quantity comes from the invoice view. This block has no isPresent or
                    // receiptBaseAmount column, and the stage-two block for these modes reads
                    // neither.
                    tempStr.Append(@"
                        SaleDeliveryView.origTaxAmount as  saleDeliveryOrigDiscountAmount,
                        SaleInvoiceView.origDiscountAmount as saleInvoiceOrigDiscountAmount,
                        SaleInvoiceView.origSettleAmount as origSettleAmount,
                        1 as saaccount,

                        SaleInvoiceView.isPresent as isSaleInvoicePresent,
                        ISNULL(SaleInvoiceView.presentBaseQuantity,0) as presentSaleInvoiceBaseQuantity,
                        ( SaleInvoiceView.presentSubQuantity ) as presentSaleInvoiceSubQuantity,
                        ISNULL(SaleInvoiceView.presentQuantity,0) as presentSaleInvoiceQuantity,

                        SaleDeliveryView.isPresent as isSaleDeliveryPresent,
                        ISNULL(SaleDeliveryView.presentBaseQuantity,0) as presentSaleDeliveryBaseQuantity,
                        ( SaleDeliveryView.presentSubQuantity ) as presentSaleDeliverySubQuantity,
                        ISNULL(SaleDeliveryView.presentQuantity,0) as presentSaleDeliveryQuantity,

                        ( CASE WHEN inventory.issingleunit = 1
                               THEN ( ISNULL(SaleInvoiceView.presentBaseQuantity, 0) )
                               ELSE ( CASE WHEN Unit.Changetype1 = '176EAF90-D977-41A5-98AB-4FCADB4612D7'
                                           THEN ( CASE WHEN SaleInvoiceView.iDBaseUnit = RDRecordDetailDTO.idunit
                                                       THEN ( ISNULL(SaleInvoiceView.presentBaseQuantity,
                                                                     0) )
                                                       ELSE ( ISNULL(SaleInvoiceView.presentSubQuantity,
                                                                     0) )
                                                  END )
                                           ELSE ( CASE WHEN SaleInvoiceView.idbaseunit = RDRecordDetailDTO.idunit
                                                       THEN ( ISNULL(SaleInvoiceView.presentBaseQuantity,
                                                                     0) )
                                                       ELSE ( ( ISNULL(SaleInvoiceView.presentBaseQuantity,
                                                                       0) ) / UnitPrice.rateOfExchange )
                                                  END )
                                      END )
                          END ) AS presentSaleInvoiceBaseQuantityConvert ,
                        ");

                }
                
            }
            else               // 列表
            {
                // Collection mode wraps the same columns in SUM so that the GROUP BY appended near
                // the end can merge rows. Unit prices such as basePrice, origSalePrice and
                // taxsalePrice are summed as well. isReceipt becomes the sum of the per-line
                // receipt counts from the delivery view.
                tempStr.Append(@"
                SUM(ISNULL(RDRecordView.saleOrderisPresent,0)) as saleOrderIsPresent,
                SUM(SaleDeliveryView.isReceipt) as isReceipt,
                SUM(ISNULL(SaleDeliveryView.receiptBaseQuantity,0)) as receiptSaleDeliveryBaseQuantity,
                SUM(( SaleDeliveryView.receiptSubQuantity )) as receiptSaleDeliverySubQuantity,
                SUM(ISNULL(SaleDeliveryView.receiptQuantity,0)) as receiptSaleDeliveryQuantity,
                SUM(SaleDeliveryView.stquantity) as saleDeliveryQuantity,
                SUM(( SaleDeliveryView.subQuantity )) as saleDeliverySubQuantity,
                SUM((SaleDeliveryView.basequantity)) as saleDeliveryBaseQuantity,
                SUM((SaleDeliveryView.origTax)) as saleDeliveryOrigTax,
                SUM((SaleDeliveryView.origTaxAmount)) as saleDeliveryOrigTaxAmount,
                SUM((SaleDeliveryView.discountAmount)) as saleDeliveryAmount,
                SUM((SaleDeliveryView.tax)) as saleDeliveryTax,
                SUM((SaleDeliveryView.taxAmount)) as saleDeliveryTaxAmount,
                SUM((RDRecordDetailDTO.quantity-ISNULL(SaleDeliveryView.stquantity,0))) as noSaleDeliveryQuantity,
                SUM(( " + SCMHelper.GetReportSubQuantity(this.QuantityPrecision, "BaseUnit", "RDRecordDetailDTO.idbaseunit", "RDRecordDetailDTO.basequantity", "RDRecordDetailDTO.subQuantity") + @"-ISNULL(SaleDeliveryView.subQuantity,0) ) ) as noSaleDeliverySubQuantity,
                SUM((RDRecordDetailDTO.basequantity-ISNULL(SaleDeliveryView.basequantity,0))) as noSaleDeliveryBaseQuantity,
                SUM((CASE WHEN SaleInvoiceView.isPresent = 1 
                     THEN SaleInvoiceView.basequantity-ISNULL(SaleInvoiceView.presentBaseQuantity,0)
                     ELSE SaleInvoiceView.basequantity
                END)) as saleInvoiceBaseQuantity,
                SUM(( CASE WHEN SaleInvoiceView.isPresent = 1
                   THEN ( SaleInvoiceView.subQuantity  - ISNULL(SaleInvoiceView.presentSubQuantity, 0) )
                   ELSE ( ISNULL(SaleInvoiceView.subQuantity, 0) )
                END ))  as saleInvoiceSubQuantity,
                SUM((CASE WHEN SaleInvoiceView.isPresent = 1 
                     THEN SaleInvoiceView.stquantity-ISNULL(SaleInvoiceView.presentQuantity,0)
                     ELSE SaleInvoiceView.stquantity
                END)) as saleInvoiceQuantity,
                SUM(SaleInvoiceView.origTax) as saleInvoiceOrigTax,
                SUM(SaleInvoiceView.origTaxAmount) as saleInvoiceOrigTaxAmount,
                SUM(SaleInvoiceView.discountAmount) as saleInvoiceAmount,
                SUM(SaleInvoiceView.tax) as saleInvoiceTax,
                SUM(SaleInvoiceView.taxAmount) as saleInvoiceTaxAmount, 
                SUM(RDRecordDetailDTO.basequantity) AS baseRdquantity,
                SUM(basePrice) as basePrice,
                SUM(origSalePrice) as origSalePrice,
                SUM(origTaxSalePrice) as origTaxSalePrice,
                SUM(salePrice) as salePrice,
                SUM(taxsalePrice) as taxsalePrice,
                SUM(origSaleAmount) AS origSaleAmount,
                SUM(origTaxSaleAmount) AS origTaxSaleAmount,
                SUM(saleAmount) AS saleAmount,
                SUM(taxSaleAmount) AS taxSaleAmount,
                SUM(SaleDeliveryView.origDiscountAmount) as SaleDeliveryViewOrigDiscountAmount,
                SUM((RDRecordDetailDTO.quantity-ISNULL(SaleDeliveryView.stquantity,0)))  as noSaleDeliveryBaseQuantityConvert,
                SUM(( CASE WHEN inventory.issingleunit = 1
                       THEN ( ISNULL(SaleDeliveryView.receiptBaseQuantity,0))
                       ELSE ( CASE WHEN Unit.Changetype1 = '176EAF90-D977-41A5-98AB-4FCADB4612D7'
                                   THEN ( CASE WHEN SaleDeliveryView.iDBaseUnit = RDRecordDetailDTO.idunit
                                               THEN ( ISNULL(SaleDeliveryView.receiptBaseQuantity,0))
                                               ELSE ( ISNULL(SaleDeliveryView.receiptSubQuantity,0))
                                          END )
                                   ELSE ( CASE WHEN SaleDeliveryView.idbaseunit = RDRecordDetailDTO.idunit
                                               THEN ( ISNULL(SaleDeliveryView.receiptBaseQuantity,0))
                                               ELSE ( ( ISNULL(SaleDeliveryView.receiptBaseQuantity,0))
                                                      / UnitPrice.rateOfExchange )
                                          END )
                              END )
                  END )) AS receiptSaleDeliveryBaseQuantityConvert ,  
                ");
                // In mode "0" collection, isPresent is folded back to a 0/1 flag: it is 1 if any
                // grouped row carries the delivery present flag. That keeps the `isPresent = 1`
                // tests in stage two meaningful after grouping. The plain SUM form survives only
                // as an SQL comment inside the text.
                if (sAAccount == "0")
                {

                    tempStr.Append(@"
                        SUM(SaleDeliveryView.origDiscountAmount) as  saleDeliveryOrigDiscountAmount,
                        SUM(SaleInvoiceView.origTaxAmount) as saleInvoiceOrigDiscountAmount,
                        SUM(SaleDeliveryView.origSettleAmount) as origSettleAmount,
                        SUM(0) as saaccount,
                       -- SUM(SaleDeliveryView.isPresent) as isPresent,
                        case when (SUM(CASE SaleDeliveryView.isPresent WHEN 1 THEN 1 END) >0) then 1 else 0 end AS isPresent,
                        SUM(ISNULL(SaleDeliveryView.presentBaseQuantity,0)) as presentSaleDeliveryBaseQuantity,
                        SUM( SaleDeliveryView.presentSubQuantity ) as presentSaleDeliverySubQuantity,
                        SUM(ISNULL(SaleDeliveryView.presentQuantity,0)) as presentSaleDeliveryQuantity,
                        SUM(( CASE WHEN inventory.issingleunit = 1
                               THEN ( ISNULL(SaleDeliveryView.presentBaseQuantity,0))
                               ELSE ( CASE WHEN Unit.Changetype1 = '176EAF90-D977-41A5-98AB-4FCADB4612D7'
                                           THEN ( CASE WHEN SaleDeliveryView.iDBaseUnit = RDRecordDetailDTO.idunit
                                                       THEN ( ISNULL(SaleDeliveryView.presentBaseQuantity,0))
                                                       ELSE ( ISNULL(SaleDeliveryView.presentSubQuantity,0) )
                                                  END )
                                           ELSE ( CASE WHEN SaleDeliveryView.idbaseunit = RDRecordDetailDTO.idunit
                                                       THEN (  ISNULL(SaleDeliveryView.presentBaseQuantity,0))
                                                       ELSE ( (  ISNULL(SaleDeliveryView.presentBaseQuantity,0))
                                                              / UnitPrice.rateOfExchange )
                                                  END )
                                      END )
                          END )) AS presentSaleDeliveryBaseQuantityConvert ,
                          SUM(ISNULL(SaleDeliveryView.receiptBaseAmount,0)) as receiptBaseAmount,
                        ");
                }
                else
                {
                    // In the other modes' collection block, the two present flags are plain sums
                    // of the view flags. saaccount is SUM(1), which yields the number of grouped
                    // rows.
                    tempStr.Append(@"
                        SUM(SaleDeliveryView.origTaxAmount) as  saleDeliveryOrigDiscountAmount,
                        SUM(SaleInvoiceView.origDiscountAmount) as saleInvoiceOrigDiscountAmount,
                        SUM(SaleInvoiceView.origSettleAmount) as origSettleAmount,
                        SUM(1) as saaccount,

                        SUM(SaleInvoiceView.isPresent) as isSaleInvoicePresent,
                        SUM(ISNULL(SaleInvoiceView.presentBaseQuantity,0)) as presentSaleInvoiceBaseQuantity,
                        SUM( SaleInvoiceView.presentSubQuantity ) as presentSaleInvoiceSubQuantity,
                        SUM(ISNULL(SaleInvoiceView.presentQuantity,0)) as presentSaleInvoiceQuantity,

                        SUM(SaleDeliveryView.isPresent) as isSaleDeliveryPresent,
                        SUM(ISNULL(SaleDeliveryView.presentBaseQuantity,0)) as presentSaleDeliveryBaseQuantity,
                        SUM( SaleDeliveryView.presentSubQuantity ) as presentSaleDeliverySubQuantity,
                        SUM(ISNULL(SaleDeliveryView.presentQuantity,0)) as presentSaleDeliveryQuantity,

                        SUM(( CASE WHEN inventory.issingleunit = 1
                               THEN ( ISNULL(SaleInvoiceView.presentBaseQuantity,0))
                               ELSE ( CASE WHEN Unit.Changetype1 = '176EAF90-D977-41A5-98AB-4FCADB4612D7'
                                           THEN ( CASE WHEN SaleInvoiceView.iDBaseUnit = RDRecordDetailDTO.idunit
                                                       THEN ( ISNULL(SaleInvoiceView.presentBaseQuantity,0))
                                                       ELSE ( ISNULL(SaleInvoiceView.presentSubQuantity,0) )
                                                  END )
                                           ELSE ( CASE WHEN SaleInvoiceView.idbaseunit = RDRecordDetailDTO.idunit
                                                       THEN (  ISNULL(SaleInvoiceView.presentBaseQuantity,0))
                                                       ELSE ( (  ISNULL(SaleInvoiceView.presentBaseQuantity,0))
                                                              / UnitPrice.rateOfExchange )
                                                  END )
                                      END )
                          END )) AS presentSaleInvoiceBaseQuantityConvert ,
                        ");

                }
            }


            // The framework's own select columns follow the custom block. The placeholder after
            // them becomes the INTO clause, so it has to sit between the whole column list and
            // JoinSql.
            tempStr.Append(sqlResult.SelectSql);
            // This text is replaced just before stage one runs. It must match the Replace call
            // further down character for character, including its spelling.
            tempStr.Append(" {sqlectIntoDbTempTableName} ");

            // JoinSql holds the joins the framework built from GetLeftJoinDictionary for the
            // chosen fields. The fallback joins further down check CurrentLeftTablesCollection
            // first, so an alias already present there is not joined twice.
            tempStr.Append(sqlResult.JoinSql);

            #region 联查订单
            // backVoucherState controls whether the delivery and invoice subqueries require a
            // fixed voucher state. A missing item, a null begin value and an empty one all end up
            // as "0", which adds that state condition.
            String argValue = string.Empty;
            if (sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"] != null && sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"].BeginValue != null)
            {
                argValue = sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"].BeginValue;
            }
            if (string.IsNullOrEmpty(argValue))
            {
                argValue = "0";
            }
            // Joins the present sale order lines by source line id. Only order lines with
            // isPresent = 1 that reached the stock record through the fixed source voucher type
            // appear. saleOrderIsPresent is therefore 1 for those lines and NULL for all others,
            // and the select reads NULL as 0. Grouping by source id and a flag that is always 1
            // leaves one row per source line, so this join cannot multiply detail rows.
            tempStr.Append(
            @" LEFT JOIN  ( SELECT  
					RDSR.sourceVoucherDetailId sourceVoucherDetailId ,
                    isPresent AS saleOrderisPresent
					FROM    ST_RDRecordSourceRelation RDSR
                    INNER JOIN dbo.SA_SaleOrder_b SaleOrder_b ON RDSR.sourceVoucherDetailId = SaleOrder_b.id 
                    WHERE   SaleOrder_b.isPresent=1 AND RDSR.idsourcevouchertype='DD4F2C12-2BA7-4A04-9E4D-4F5D42A0C193'                
            GROUP BY RDSR.sourceVoucherDetailId,isPresent
          ) RDRecordView ON RDRecordView.sourceVoucherDetailId = RDRecordDetailDTO.sourceVoucherDetailId");

            #endregion
            #region 先于退货出库 或者是先于销售开票
            // Both branches build the same delivery and invoice subqueries. In the "0" branch each
            // subquery also keeps only vouchers whose voucherState equals the fixed state id; the
            // else branch leaves that condition out.
            if (argValue == "0")
            {
                #region 表SaleDelivery
                // The delivery view sums, per stock detail line and per delivery base and sub
                // unit, the delivery lines linked through SA_SaleDeliverySourceRelation. Receipt
                // columns count only lines whose invoiceType equals the fixed id, and present
                // columns only lines with isPresent = 1. Each stays NULL when no line qualifies,
                // which the outer select absorbs with ISNULL. The stock detail and head are joined
                // again inside, so a delivery counts only when its business type equals the stock
                // record's.
                tempStr.AppendLine(" LEFT JOIN (SELECT SDSR.sourceVoucherDetailId sourceVoucherDetailId ,SaleDelivery_b.idbaseunit ,SaleDelivery_b.idsubunit ,SUM(SaleDelivery_b.basequantity) AS basequantity ,SUM(" + SCMHelper.GetReportSubQuantity(this.QuantityPrecision, "BaseUnit", "SDSR.idbaseunit", "SaleDelivery_b.basequantity", "SaleDelivery_b.subquantity") + ") AS subQuantity ,SUM(SaleDelivery_b.origDiscountAmount) AS origDiscountAmount ,SUM(SaleDelivery_b.origTax) AS origTax ,SUM(SaleDelivery_b.origTaxAmount) AS origTaxAmount,SUM(SaleDelivery_b.origSettleAmount) AS origSettleAmount,SUM(SDSR.quantity) AS stquantity ,SUM(SaleDelivery_b.discountAmount) AS discountAmount ,SUM(SaleDelivery_b.tax) AS tax , SUM(SaleDelivery_b.taxAmount) AS taxAmount ,SUM(SaleDelivery_b.settleAmount) AS settleAmount,SUM(CASE invoiceType WHEN '4676AEF7-980B-446C-8A86-6A4201E8FC40' THEN 1 END) AS isReceipt,SUM(CASE invoiceType WHEN '4676AEF7-980B-446C-8A86-6A4201E8FC40' THEN SaleDelivery_b.basequantity END) AS receiptBaseQuantity, SUM(CASE invoiceType WHEN '4676AEF7-980B-446C-8A86-6A4201E8FC40' THEN SaleDelivery_b.basequantity*SaleDelivery_b.origTaxPrice END) AS receiptBaseAmount ,SUM(CASE invoiceType WHEN '4676AEF7-980B-446C-8A86-6A4201E8FC40' THEN " + SCMHelper.GetReportSubQuantity(this.QuantityPrecision, "BaseUnit", "SDSR.idbaseunit", "SaleDelivery_b.basequantity", "SaleDelivery_b.subquantity") + " END) AS receiptSubQuantity ,SUM(CASE invoiceType WHEN '4676AEF7-980B-446C-8A86-6A4201E8FC40' THEN SDSR.quantity END) AS receiptQuantity ,SUM(CASE SaleDelivery_b.isPresent WHEN 1 THEN SaleDelivery_b.basequantity END) AS presentBaseQuantity ,SUM(CASE SaleDelivery_b.isPresent WHEN 1 THEN " + SCMHelper.GetReportSubQuantity(this.QuantityPrecision, "BaseUnit", "SDSR.idbaseunit", "SaleDelivery_b.basequantity", "SaleDelivery_b.subquantity") + @" END) AS presentSubQuantity ,SUM(CASE SaleDelivery_b.isPresent WHEN 1 THEN SDSR.quantity END) AS presentQuantity,case when (SUM(CASE SaleDelivery_b.isPresent WHEN 1 THEN 1 END) >0) then 1 else 0 end AS isPresent  FROM SA_SaleDeliverySourceRelation SDSR INNER JOIN SA_SaleDelivery_b SaleDelivery_b ON SDSR.idSaleDeliveryDetailDTO = SaleDelivery_b.id
                " + SCMHelper.GetSourceRelationBySubUnitJoinSql(sqlContext, DefaultUnit, "SaleDelivery_b") + @" 
inner JOIN SA_SaleDelivery SaleDelivery ON SaleDelivery_b.idSaleDeliveryDTO = SaleDelivery.id    
inner join ST_RDRecord_b  as RDRecordDetailDTO on   SDSR.sourceVoucherDetailId =RDRecordDetailDTO.id
inner join ST_RDRecord  as RDRecord on RDRecord.id= RDRecordDetailDTO.idRDRecordDTO and SDSR.sourceVoucherId = RDRecord.id
WHERE SaleDelivery.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61'  and (SaleDelivery.idbusinesstype =RDRecord.idbusitype) ");

                // The retail customer exclusion goes on the delivery subquery only in mode "0";
                // for "1" it goes on the invoice subquery instead. It is added when the
                // ContainRetailCustomer item exists and its begin value is anything but "1", null
                // included. It drops deliveries whose customer is a partner with SellCustomer = 1.
                if (sAAccount == "0")
                {
                    if (sqlContext.SearchPlanItems["ContainRetailCustomer"] != null)
                    {
                        string retailCustomer = sqlContext.SearchPlanItems["ContainRetailCustomer"].BeginValue;
                        string retailsql = string.Empty;
                        if (!"1".Equals(retailCustomer))
                        {
                            retailsql = " AND ( not exists  (select id from aa_partner where SellCustomer=1 and SaleDelivery.idcustomer = aa_partner.id) )";
                            tempStr.AppendLine(retailsql);
                        }
                    }
                }
                // Limits deliveries to the SaleDeliveryDate search range. SCMHelper builds that
                // condition against the delivery voucher date.
                tempStr.AppendLine(SCMHelper.GetVoucherDate(sqlContext, "SaleDeliveryDate", "SaleDelivery.voucherdate"));
                // Applies the same voucher type and source type limits as the fallback RDRecord
                // join. It then groups by line id plus base and sub unit and joins the view to the
                // stock detail line. Each distinct unit pair forms its own row in the view.
                tempStr.AppendLine(@" 
--begin
 and (RDRecord.idvouchertype='BB007F33-C0F0-4A19-8588-1E0E314D1F56'
 or RDRecord.idvouchertype='EB475F0D-3379-4568-BB37-77877E830594') 
 and (RDRecordDetailDTO.idsourcevouchertype<>'5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16'
  or RDRecordDetailDTO.idsourcevouchertype is null
  )
--end 
GROUP BY SDSR.sourceVoucherDetailId,SaleDelivery_b.idbaseunit,SaleDelivery_b.idsubunit ) SaleDeliveryView ON SaleDeliveryView.sourceVoucherDetailId = RDRecordDetailDTO.id ");

                #endregion
                #region 表SaleInvoice

                // The invoice view follows the same pattern for lines linked through
                // SA_SaleInvoiceSourceRelation, with present quantities but no receipt columns.
                // Relation rows are kept only when their sign fits the stock record's business
                // type: negative quantities for one fixed business type, positive ones for
                // another. So a positive quantity on the first type is dropped, as is any row with
                // quantity 0.
                tempStr.AppendLine(@" LEFT JOIN (SELECT SISR.sourceVoucherDetailId sourceVoucherDetailId ,SaleInvoice_b.idbaseunit ,SaleInvoice_b.idsubunit ,SUM(SaleInvoice_b.basequantity) AS basequantity ,SUM(" + SCMHelper.GetReportSubQuantity(this.QuantityPrecision, "BaseUnit", "SISR.idbaseunit", "SaleInvoice_b.basequantity", "SaleInvoice_b.subquantity") + ") AS subQuantity ,SUM(CASE SaleInvoice_b.isPresent WHEN 1 THEN SaleInvoice_b.basequantity end) AS presentBaseQuantity ,SUM(CASE SaleInvoice_b.isPresent WHEN 1 THEN " + SCMHelper.GetReportSubQuantity(this.QuantityPrecision, "BaseUnit", "SISR.idbaseunit", "SaleInvoice_b.basequantity", "SaleInvoice_b.subquantity") + @" end) AS presentSubQuantity ,SUM(SaleInvoice_b.origDiscountAmount) AS origDiscountAmount ,SUM(SaleInvoice_b.origTax) AS origTax ,SUM(SaleInvoice_b.origTaxAmount) AS origTaxAmount,SUM(SaleInvoice_b.origSettleAmount) AS origSettleAmount,SUM(SISR.quantity) AS stquantity ,SUM(CASE SaleInvoice_b.isPresent WHEN 1 THEN SISR.quantity end) AS presentQuantity ,SUM(SaleInvoice_b.discountAmount) AS discountAmount ,SUM(SaleInvoice_b.tax) AS tax ,SUM(SaleInvoice_b.taxAmount) AS taxAmount ,SUM(SaleInvoice_b.settleAmount) AS settleAmount, case when (SUM(CASE SaleInvoice_b.isPresent WHEN 1 THEN 1 END) >0) then 1 else 0 end AS isPresent  FROM SA_SaleInvoiceSourceRelation SISR INNER JOIN SA_SaleInvoice_b SaleInvoice_b ON SISR.idSaleInvoiceDetailDTO = SaleInvoice_b.id 
" + SCMHelper.GetSourceRelationBySubUnitJoinSql(sqlContext, DefaultUnit, "SaleInvoice_b") + @"
INNER JOIN SA_SaleInvoice SaleInvoice ON SaleInvoice_b.idSaleInvoiceDTO = SaleInvoice.id 
inner join ST_RDRecord_b  as RDRecordDetailDTO on   SISR.sourceVoucherDetailId =RDRecordDetailDTO.id
inner join ST_RDRecord  as RDRecord on RDRecord.id= RDRecordDetailDTO.idRDRecordDTO and SISR.sourceVoucherId = RDRecord.id
WHERE SaleInvoice.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' and  ((SISR.quantity < 0 and RDRecord.idbusitype='23FBABAD-1697-41AB-9FAC-8BA86B38FF01')
or(SISR.quantity>0  and RDRecord.idbusitype='DB58A9E1-D6AD-4C7A-8D07-23FDDDC51D98'))");


                // Retail exclusion for invoice customers, added only when sAAccount is exactly
                // "1". The rest of the rule is the same as on the delivery side.
                if (sAAccount == "1")
                {
                    if (sqlContext.SearchPlanItems["ContainRetailCustomer"] != null)
                    {
                        string retailCustomer = sqlContext.SearchPlanItems["ContainRetailCustomer"].BeginValue;
                        string retailsql = string.Empty;
                        if (!"1".Equals(retailCustomer))
                        {
                            retailsql = " AND ( not exists  (select id from aa_partner where SellCustomer=1 and SaleInvoice.idcustomer = aa_partner.id) )";
                            tempStr.AppendLine(retailsql);
                        }
                    }
                }
                // Closes the invoice view. Like the delivery view, it groups by line id plus
                // invoice base and sub unit.
                tempStr.AppendLine(@" 
 GROUP BY SISR.sourceVoucherDetailId,SaleInvoice_b.idbaseunit,SaleInvoice_b.idsubunit) SaleInvoiceView ON SaleInvoiceView.sourceVoucherDetailId = RDRecordDetailDTO.id");
                #endregion
            }
            else
            {
                #region 表SaleDelivery
                // Delivery view without the voucher state condition. Everything else is unchanged:
                // the business type match, the retail filter, the date range and the grouping.
                tempStr.AppendLine(" LEFT JOIN (SELECT  SDSR.sourceVoucherDetailId sourceVoucherDetailId ,SaleDelivery_b.idbaseunit ,SaleDelivery_b.idsubunit ,SUM(SaleDelivery_b.basequantity) AS basequantity ,SUM(" + SCMHelper.GetReportSubQuantity(this.QuantityPrecision, "BaseUnit", "SDSR.idbaseunit", "SaleDelivery_b.basequantity", "SaleDelivery_b.subquantity") + ") AS subQuantity ,SUM(SaleDelivery_b.origDiscountAmount) AS origDiscountAmount ,SUM(SaleDelivery_b.origTax) AS origTax ,SUM(SaleDelivery_b.origTaxAmount) AS origTaxAmount,SUM(SaleDelivery_b.origSettleAmount) AS origSettleAmount,SUM(SDSR.quantity) AS stquantity ,SUM(SaleDelivery_b.discountAmount) AS discountAmount ,SUM(SaleDelivery_b.tax) AS tax , SUM(SaleDelivery_b.taxAmount) AS taxAmount ,SUM(SaleDelivery_b.settleAmount) AS settleAmount,SUM(CASE invoiceType WHEN '4676AEF7-980B-446C-8A86-6A4201E8FC40' THEN 1 END) AS isReceipt,SUM(CASE invoiceType WHEN '4676AEF7-980B-446C-8A86-6A4201E8FC40' THEN SaleDelivery_b.basequantity END) AS receiptBaseQuantity, SUM(CASE invoiceType WHEN '4676AEF7-980B-446C-8A86-6A4201E8FC40' THEN SaleDelivery_b.basequantity*SaleDelivery_b.origTaxPrice END) AS receiptBaseAmount ,SUM(CASE invoiceType WHEN '4676AEF7-980B-446C-8A86-6A4201E8FC40' THEN " + SCMHelper.GetReportSubQuantity(this.QuantityPrecision, "BaseUnit", "SDSR.idbaseunit", "SaleDelivery_b.basequantity", "SaleDelivery_b.subquantity") + " END) AS receiptSubQuantity ,SUM(CASE invoiceType WHEN '4676AEF7-980B-446C-8A86-6A4201E8FC40' THEN SDSR.quantity END) AS receiptQuantity ,SUM(CASE SaleDelivery_b.isPresent WHEN 1 THEN SaleDelivery_b.basequantity END) AS presentBaseQuantity ,SUM(CASE SaleDelivery_b.isPresent WHEN 1 THEN " + SCMHelper.GetReportSubQuantity(this.QuantityPrecision, "BaseUnit", "SDSR.idbaseunit", "SaleDelivery_b.basequantity", "SaleDelivery_b.subquantity") + " END) AS presentSubQuantity ,SUM(CASE SaleDelivery_b.isPresent WHEN 1 THEN SDSR.quantity END) AS presentQuantity, case when (SUM(CASE SaleDelivery_b.isPresent WHEN 1 THEN 1 END) >0) then 1 else 0 end AS isPresent  FROM SA_SaleDeliverySourceRelation SDSR \r\nINNER JOIN SA_SaleDelivery_b SaleDelivery_b ON SDSR.idSaleDeliveryDetailDTO = SaleDelivery_b.id \r\n" + SCMHelper.GetSourceRelationBySubUnitJoinSql(sqlContext, DefaultUnit, "SaleDelivery_b") + @"
inner JOIN SA_SaleDelivery SaleDelivery ON SaleDelivery_b.idSaleDeliveryDTO = SaleDelivery.id 
inner join ST_RDRecord_b  as RDRecordDetailDTO on   SDSR.sourceVoucherDetailId =RDRecordDetailDTO.id
inner join ST_RDRecord  as RDRecord on RDRecord.id= RDRecordDetailDTO.idRDRecordDTO and SDSR.sourceVoucherId = RDRecord.id
WHERE (SaleDelivery.idbusinesstype =RDRecord.idbusitype)");
                if (sAAccount == "0")
                {
                    if (sqlContext.SearchPlanItems["ContainRetailCustomer"] != null)
                    {
                        string retailCustomer = sqlContext.SearchPlanItems["ContainRetailCustomer"].BeginValue;
                        string retailsql = string.Empty;
                        if (!"1".Equals(retailCustomer))
                        {
                            retailsql = " AND ( not exists  (select id from aa_partner where SellCustomer=1 and SaleDelivery.idcustomer = aa_partner.id) )";
                            tempStr.AppendLine(retailsql);
                        }
                    }
                }
                // Applies the same delivery date range as in the other branch.
                tempStr.AppendLine(SCMHelper.GetVoucherDate(sqlContext, "SaleDeliveryDate", "SaleDelivery.voucherdate"));
                tempStr.AppendLine(@"
--begin
 and (RDRecord.idvouchertype='BB007F33-C0F0-4A19-8588-1E0E314D1F56'
 or RDRecord.idvouchertype='EB475F0D-3379-4568-BB37-77877E830594') 
 and (RDRecordDetailDTO.idsourcevouchertype<>'5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16'
  or RDRecordDetailDTO.idsourcevouchertype is null
  )
--end 
GROUP BY SDSR.sourceVoucherDetailId,SaleDelivery_b.idbaseunit,SaleDelivery_b.idsubunit ) SaleDeliveryView ON SaleDeliveryView.sourceVoucherDetailId = RDRecordDetailDTO.id");
                #endregion
                #region 表SaleInvoice

                // Invoice view without the voucher state condition. Here isPresent is the number
                // of present invoice lines, NULL when there are none, where the other branch
                // computes a 0/1 flag.
                tempStr.AppendLine(@" LEFT JOIN (SELECT  SISR.sourceVoucherDetailId sourceVoucherDetailId ,SaleInvoice_b.idbaseunit ,SaleInvoice_b.idsubunit ,SUM(SaleInvoice_b.basequantity) AS basequantity ,SUM(" + SCMHelper.GetReportSubQuantity(this.QuantityPrecision, "BaseUnit", "SISR.idbaseunit", "SaleInvoice_b.basequantity", "SaleInvoice_b.subquantity") + ") AS subQuantity ,SUM(CASE SaleInvoice_b.isPresent WHEN 1 THEN SaleInvoice_b.basequantity end) AS presentBaseQuantity ,SUM(CASE SaleInvoice_b.isPresent WHEN 1 THEN " + SCMHelper.GetReportSubQuantity(this.QuantityPrecision, "BaseUnit", "SISR.idbaseunit", "SaleInvoice_b.basequantity", "SaleInvoice_b.subquantity") + " end) AS presentSubQuantity ,SUM(SaleInvoice_b.origDiscountAmount) AS origDiscountAmount ,SUM(SaleInvoice_b.origTax) AS origTax ,SUM(SaleInvoice_b.origTaxAmount) AS origTaxAmount,SUM(SaleInvoice_b.origSettleAmount) AS origSettleAmount,SUM(SISR.quantity) AS stquantity ,SUM(CASE SaleInvoice_b.isPresent WHEN 1 THEN SISR.quantity end) AS presentQuantity ,SUM(SaleInvoice_b.discountAmount) AS discountAmount ,SUM(SaleInvoice_b.tax) AS tax ,SUM(SaleInvoice_b.taxAmount) AS taxAmount ,SUM(SaleInvoice_b.settleAmount) AS settleAmount,SUM(CASE SaleInvoice_b.isPresent WHEN 1 THEN 1 END) AS isPresent FROM SA_SaleInvoiceSourceRelation SISR \r\nINNER JOIN SA_SaleInvoice_b SaleInvoice_b ON SISR.idSaleInvoiceDetailDTO = SaleInvoice_b.id \r\n" + SCMHelper.GetSourceRelationBySubUnitJoinSql(sqlContext, DefaultUnit, "SaleInvoice_b") + @"
INNER JOIN SA_SaleInvoice SaleInvoice ON SaleInvoice_b.idSaleInvoiceDTO = SaleInvoice.id 
inner join ST_RDRecord_b  as RDRecordDetailDTO on   SISR.sourceVoucherDetailId =RDRecordDetailDTO.id
inner join ST_RDRecord  as RDRecord on RDRecord.id= RDRecordDetailDTO.idRDRecordDTO and SISR.sourceVoucherId = RDRecord.id
where ( (SISR.quantity < 0 and RDRecord.idbusitype='23FBABAD-1697-41AB-9FAC-8BA86B38FF01')   or (SISR.quantity>0  and RDRecord.idbusitype='DB58A9E1-D6AD-4C7A-8D07-23FDDDC51D98') )  ");

                // Retail exclusion for invoice customers, with the same rule as in the other
                // branch.
                if (sAAccount == "1")
                {
                    if (sqlContext.SearchPlanItems["ContainRetailCustomer"] != null)
                    {
                        string retailCustomer = sqlContext.SearchPlanItems["ContainRetailCustomer"].BeginValue;
                        string retailsql = string.Empty;
                        if (!"1".Equals(retailCustomer))
                        {
                            retailsql = " AND ( not exists  (select id from aa_partner where SellCustomer=1 and SaleInvoice.idcustomer = aa_partner.id) )";
                            tempStr.AppendLine(retailsql);
                        }
                    }
                }
                tempStr.AppendLine(@" 

GROUP BY SISR.sourceVoucherDetailId,SaleInvoice_b.idbaseunit,SaleInvoice_b.idsubunit
) SaleInvoiceView ON SaleInvoiceView.sourceVoucherDetailId = RDRecordDetailDTO.id");
                #endregion
            }
            #endregion

            // Fallback joins for aliases the framework did not add. Order matters: Inventory must
            // come before unitByStock and every price join, and Unit before UnitPrice. UnitPrice
            // supplies the rateOfExchange that the converted quantities divide by.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Inventory"))
            {
                tempStr.AppendLine(" left join AA_Inventory Inventory ON RDRecordDetailDTO.idinventory=Inventory.id");
            }

            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("unitByStock"))
            {
                tempStr.AppendLine(" left join AA_Unit unitByStock ON inventory.idunitbyStock = unitByStock.id ");
            }
            // unitByStockPrice, UnitPrice and SubUnitPrice are joined unconditionally, since
            // GetLeftJoinDictionary has no entries for them. Each matches a price row on both unit
            // and inventory.
            tempStr.AppendLine(" left join AA_InventoryUnitPrice unitByStockPrice on unitByStockPrice.idunit = unitByStock.id and  unitByStockPrice.idinventory=Inventory.id");
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Unit"))
            {
                tempStr.AppendLine(" left join AA_Unit Unit ON RDRecordDetailDTO.idunit=Unit.id");
            }
            tempStr.AppendLine(" left join AA_InventoryUnitPrice UnitPrice on UnitPrice.idunit = Unit.id   and  UnitPrice.idinventory=Inventory.id ");

            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("SubUnit"))
            {
                tempStr.AppendLine(" left join AA_Unit SubUnit ON RDRecordDetailDTO.idsubunit=SubUnit.id ");
            }
            tempStr.AppendLine(" left join AA_InventoryUnitPrice SubUnitPrice on SubUnitPrice.idunit = SubUnit.id  and  SubUnitPrice.idinventory=Inventory.id ");

            // BaseUnit is the alias named in every GetReportSubQuantity call in the select list,
            // so the outer query needs it whichever path supplies it.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("BaseUnit"))
            {
                tempStr.AppendLine(" left join  AA_Unit BaseUnit ON RDRecordDetailDTO.idbaseunit=BaseUnit.id");
            }

            // When the framework did not join the record head, it is inner-joined here with the
            // same voucher type and source type limits used inside the delivery subquery. Because
            // the join is inner, detail lines that fail those limits drop out.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("RDRecord"))
            {
                tempStr.AppendLine(" INNER JOIN ST_RDRecord AS RDRecord ON RDRecordDetailDTO.idRDRecordDTO=RDRecord.id and (idvouchertype='BB007F33-C0F0-4A19-8588-1E0E314D1F56'or idvouchertype='EB475F0D-3379-4568-BB37-77877E830594') and (RDRecordDetailDTO.idsourcevouchertype<>'5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16' or RDRecordDetailDTO.idsourcevouchertype is null)");
            }

            // countCondition starts as the framework's WHERE text and collects every extra
            // condition below. It is appended once, together with DataAuthSql, after all joins.
            var countCondition = sqlResult.WhereSql;

            // SASqlHelper rewrites the marketing organization condition against the record head's
            // column, using the search plan. It is applied before the other conditions are added.
            countCondition = SASqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", countCondition, sqlContext.SearchPlanInfo);

            #region 为单价
            // Sub-unit price join keyed by the inventory column that SCMHelper.GetSubUnit picks
            // for DefaultUnit. It is skipped when the framework already joined ReportSubunitPrice
            // from its mapping.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("ReportSubunitPrice"))
            {
                tempStr.AppendLine("left join AA_InventoryUnitPrice as ReportSubunitPrice on ReportSubunitPrice.idunit=inventory." + SCMHelper.GetSubUnit(sqlContext, DefaultUnit) + "  and inventory.id=ReportSubunitPrice.Idinventory");
            }
            #endregion
            // Keeps a line while it is not over-covered in base quantity or its tax-inclusive
            // amount reaches the settled amount. Mode "0" compares against the delivery view. With
            // 10 out and 6 delivered the line passes. With 10 out and 12 delivered it still passes
            // when the delivered tax-inclusive amount is 120 and the settled amount 100.
            // Undelivered lines pass, since missing values count as 0. Other modes run the same
            // test on the invoice view.
            if (sAAccount == "0")
            {
                countCondition += @" and 
                 ( ( ABS(ISNULL(RDRecordDetailDTO.basequantity,
                                                              0)) >= ABS(ISNULL(SaleDeliveryView.basequantity,
                                                              0)) )
                                                 OR ( ABS(ISNULL(SaleDeliveryView.origTaxAmount,
                                                              0)) >= ABS(ISNULL(SaleDeliveryView.origSettleAmount,
                                                              0)) )
                                               )";
            }
            else
            {
                countCondition += @" and 
                 ( ( ABS(ISNULL(RDRecordDetailDTO.basequantity,
                                                             0)) >= ABS(ISNULL(SaleInvoiceView.basequantity,
                                                              0)) )
                                                OR ( ABS(ISNULL(SaleInvoiceView.origTaxAmount,
                                                              0)) >= ABS(ISNULL(SaleInvoiceView.origSettleAmount,
                                                              0)) )
                                              )";
            }

            #region 执行进度
            // InvoiceState filter. An empty begin value adds nothing and only turns a null
            // condition into an empty string. A value containing the fixed id, checked in lower
            // case, keeps lines whose invoiced base quantity is below the delivered one, or where
            // both are zero. Any other value keeps lines where both are non-zero and invoiced is
            // at least delivered. Example: delivered 6 and invoiced 3 falls in the first set, 6
            // and 6 in the second.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["InvoiceState"] != null)
            {
                if (string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["InvoiceState"].BeginValue))
                {
                    countCondition = countCondition ?? "";
                }
                else if (sqlContext.SearchPlanInfo.SearchPlanItems["InvoiceState"].BeginValue.ToLower().Contains("4118f06b-c7d2-4fcf-8689-7561b17371bd"))
                {
                    countCondition += " and (ABS(isnull(SaleInvoiceView.baseQuantity,0)) < ABS(isnull(SaleDeliveryView.baseQuantity,0)) OR (ISNULL(SaleInvoiceView.baseQuantity, 0)=0 AND ISNULL(SaleDeliveryView.baseQuantity,0)=0)) ";
                }
                else
                {
                    countCondition += " and (ABS(isnull(SaleInvoiceView.baseQuantity,0)) >= ABS(isnull(SaleDeliveryView.baseQuantity,0)) AND ISNULL(SaleInvoiceView.baseQuantity, 0)<>0 AND ISNULL(SaleDeliveryView.baseQuantity,0)<>0) ";
                }
            }

            // Delivery progress filter, measured against the stock line's base quantity. A value
            // containing the fixed id keeps lines with less delivered than went out, e.g. 10 out
            // and 6 delivered. Any other non-empty value keeps lines delivered at least in full,
            // e.g. 10 and 10.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord_SaleDeliveryVoucherState.id"] != null)
            {
                if (string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord_SaleDeliveryVoucherState.id"].BeginValue))
                {
                    countCondition = countCondition ?? "";
                }
                else if (sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord_SaleDeliveryVoucherState.id"].BeginValue.ToLower().Contains("3fa9f8c4-4d3f-4b90-be87-a18cde11ca8e"))
                {
                    countCondition += " and ABS(isnull(SaleDeliveryView.baseQuantity,0)) < ABS(isnull(RDRecordDetailDTO.baseQuantity,0)) ";
                }
                else
                {
                    countCondition += " and ABS(isnull(SaleDeliveryView.baseQuantity,0)) >= ABS(isnull(RDRecordDetailDTO.baseQuantity,0)) ";
                }
            }
            #endregion

            // Always appended. It keeps only records whose beforeupgrade is null and whose
            // iscarriedforwardin is 0.
            countCondition += "AND RDRecord.beforeupgrade IS NULL and RDRecord.iscarriedforwardin=0 ";

            #region 略含劳务
            // A missing IsLaborCost item, a null begin value or an empty one defaults to "01",
            // which adds no condition.
            string argIsLaborCost = string.Empty;
            if (sqlContext.SearchPlanInfo.SearchPlanItems["IsLaborCost"] != null && sqlContext.SearchPlanInfo.SearchPlanItems["IsLaborCost"].BeginValue != null)
            {
                argIsLaborCost = sqlContext.SearchPlanInfo.SearchPlanItems["IsLaborCost"].BeginValue;
            }
            if (string.IsNullOrEmpty(argIsLaborCost))
            {
                argIsLaborCost = "01";
            }
            // The returned text carries its own leading " and ", and it needs the Inventory alias
            // that the fallback joins guarantee.
            countCondition += ReturnInventoryWhere(argIsLaborCost);
            #endregion
            // The WHERE text refers to SaleDeliveryView, SaleInvoiceView, RDRecord and Inventory,
            // so every join that introduces them must already be in the builder at this point.
            tempStr.Append(countCondition + sqlResult.DataAuthSql);

            // Detail runs take the framework's ORDER BY. Collection runs get a GROUP BY only when
            // GroupBySql is non-empty. Because that GROUP BY always starts with the detail line
            // id, rows merge only where the subquery joins produced several rows for one line.
            if (sqlContext.ReportType == ReportType.Detail)
            {
                tempStr.Append(sqlResult.OrderBySql);
            }
            if (sqlContext.ReportType == ReportType.Collection)
            {
                if (!string.IsNullOrEmpty(sqlResult.GroupBySql))
                {
                    tempStr.Append(" group by RDRecordDetailDTO.id," + sqlResult.GroupBySql);
                }
            }
            // Both tables are dropped first if they exist as user tables. SELECT INTO fails when
            // its target exists, so this lets a rerun with the same DbTempTableName start from
            // nothing.
            DBSession session = DBSessionFactory.getDBSession();

            // Stage-one table name: the framework's temp table name with TEMP_0_SA_ in front, so
            // R1 becomes TEMP_0_SA_R1.
            string temp_0_tempTableName = "TEMP_0_SA_" + sqlContext.DbTempTableName;
            session.execute(
                  @" if exists (select name from sysobjects where id = object_id(N'" + temp_0_tempTableName +
                  @"') and OBJECTPROPERTY(id, N'IsUserTable') = 1) drop table " + temp_0_tempTableName);
            session.execute(
                @" if exists (select name from sysobjects where id = object_id(N'" + sqlContext.DbTempTableName +
                @"') and OBJECTPROPERTY(id, N'IsUserTable') = 1) drop table " + sqlContext.DbTempTableName);

            // Turns the placeholder into the INTO clause and runs stage one. The result is one row
            // per selected detail line, or per group in collection mode.
            tempStr.Replace("{sqlectIntoDbTempTableName}", " into " + temp_0_tempTableName);
            session.execute(tempStr.ToString());

            StringBuilder sb = new StringBuilder();
            // Derived columns read the stage-one aliases. Each amount is multiplied by a 0/1
            // factor that zeroes it when origSalePrice is null or 0. Example: with
            // noSaleDeliveryBaseQuantityConvert 4, origTaxSalePrice 11.3 and origSalePrice 10,
            // noSaleDeliveryOrigTax is 4 × 1.3 = 5.2 and noSaleDeliveryOrigTaxAmount is 45.2. With
            // origSalePrice 0 both become 0.
            sb.Append(@"
                (ISNULL(noSaleDeliveryBaseQuantityConvert, 0)* (ISNULL(origTaxSalePrice, 0)-ISNULL(origSalePrice, 0)))* ( CASE WHEN ISNULL(origSalePrice, 0) = 0 THEN 0 ELSE 1  END ) as  noSaleDeliveryOrigTax,
                (ISNULL(noSaleDeliveryBaseQuantityConvert, 0)*ISNULL(origTaxSalePrice, 0))* ( CASE WHEN ISNULL(origSalePrice, 0) = 0 THEN 0 ELSE 1  END ) as  noSaleDeliveryOrigTaxAmount,
                (ISNULL(noSaleDeliveryBaseQuantityConvert, 0)*ISNULL(salePrice, 0))* ( CASE WHEN ISNULL(origSalePrice, 0) = 0 THEN 0 ELSE 1  END ) as  noSaleDeliveryAmount,
                (ISNULL(noSaleDeliveryBaseQuantityConvert, 0)*(ISNULL(taxsalePrice, 0)-ISNULL(salePrice, 0)))* ( CASE WHEN ISNULL(origSalePrice, 0) = 0 THEN 0 ELSE 1  END ) as  noSaleDeliveryTax,
                (ISNULL(noSaleDeliveryBaseQuantityConvert, 0)*ISNULL(taxsalePrice, 0))* ( CASE WHEN ISNULL(origSalePrice, 0) = 0 THEN 0 ELSE 1  END ) as  noSaleDeliveryTaxAmount,
                ");

            // Quantity rule for both modes. The result is 0 when the order line was a present, or
            // when the stock base quantity is smaller in magnitude than the delivered or invoiced
            // one. Otherwise it is undelivered plus delivered minus invoiced, less present and
            // receipt quantities when a flag is set. Mode "0" takes off only the present quantity
            // when both flags are 1. Example: 4 undelivered, 6 delivered, 3 invoiced and a receipt
            // flag with 1 receipt unit gives 4 + 6 − 3 − 1 = 6.
            if (sAAccount == "0")
            {

                // noSaleInvoiceOrigAmount in mode "0" falls back to origTaxSaleAmount when nothing
                // was delivered. Otherwise it is the undelivered converted quantity at
                // origTaxSalePrice, plus the delivered tax-inclusive amount, minus
                // saleInvoiceOrigDiscountAmount. Example: 4 × 11.3 + 67.8 − 33.9 = 79.1, and when
                // a present or receipt flag is set receiptBaseAmount is also taken off.
                // noBilledCostAmount is undelivered base quantity times basePrice.
                // noOrigSettleAmount is undelivered value plus delivered tax-inclusive amount
                // minus the delivery settled amount.
                sb.Append(@"
                    ( CASE WHEN saleOrderIsPresent = 1
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleDeliveryBaseQuantity, 0)) ) < 0
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleInvoiceBaseQuantity, 0)) ) < 0
                           THEN 0
                           ELSE ( CASE WHEN isPresent = 1  OR isReceipt = 1
                                       THEN ( ISNULL(noSaleDeliveryQuantity, 0)
                                              + ISNULL(saleDeliveryQuantity, 0) - ISNULL(saleInvoiceQuantity, 0)
                                               -( case WHEN isPresent = 1  and isReceipt = 1
                                                 then  ISNULL(presentSaleDeliveryQuantity, 0)
                                                 else  ISNULL(presentSaleDeliveryQuantity, 0)+ISNULL(receiptSaleDeliveryQuantity , 0)
                                                 end 
                                                )
                                              )
                                       ELSE ( ISNULL(noSaleDeliveryQuantity, 0)
                                              + ISNULL(saleDeliveryQuantity, 0) - ISNULL(saleInvoiceQuantity, 0) )
                                  END )
                      END ) as  noSaleInvoiceQuantity,
                    ( CASE WHEN saleOrderIsPresent = 1
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleDeliveryBaseQuantity, 0)) ) < 0
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleInvoiceBaseQuantity, 0)) ) < 0
                           THEN 0
                           ELSE ( CASE WHEN isPresent = 1
                                            OR isReceipt = 1
                                       THEN ( ISNULL(noSaleDeliverySubQuantity, 0)
                                              + ISNULL(saleDeliverySubQuantity, 0)
                                              - ISNULL(saleInvoiceSubQuantity, 0)
                                             -( case WHEN isPresent = 1  and isReceipt = 1
                                                 then  ISNULL(presentSaleDeliverySubQuantity, 0)
                                                 else  ISNULL(presentSaleDeliverySubQuantity, 0)+ISNULL(receiptSaleDeliverySubQuantity , 0)
                                                 end 
                                                )
                                               )
                                       ELSE ( ISNULL(noSaleDeliverySubQuantity, 0)
                                              + ISNULL(saleDeliverySubQuantity, 0)
                                              - ISNULL(saleInvoiceSubQuantity, 0) )
                                  END )
                      END ) as  noSaleInvoiceSubQuantity,
                    ( CASE WHEN saleOrderIsPresent = 1
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleDeliveryBaseQuantity, 0)) ) < 0
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleInvoiceBaseQuantity, 0)) ) < 0
                           THEN 0
                           ELSE ( CASE WHEN isPresent = 1
                                            OR isReceipt = 1
                                       THEN ( ISNULL(noSaleDeliveryBaseQuantity, 0)
                                              + ISNULL(saleDeliveryBaseQuantity, 0)
                                              - ISNULL(saleInvoiceBaseQuantity, 0)
                                              -( case WHEN isPresent = 1  and isReceipt = 1
                                                 then  ISNULL(presentSaleDeliveryBaseQuantity, 0)
                                                 else  ISNULL(presentSaleDeliveryBaseQuantity, 0)+ISNULL(receiptSaleDeliveryBaseQuantity , 0)
                                                 end 
                                                )
                                  )
                                       ELSE ( ISNULL(noSaleDeliveryBaseQuantity, 0)
                                              + ISNULL(saleDeliveryBaseQuantity, 0)
                                              - ISNULL(saleInvoiceBaseQuantity, 0) )
                                  END )
                      END ) as  noSaleInvoiceBaseQuantity,

                    (ISNULL(noSaleDeliveryBaseQuantityConvert, 0)*ISNULL(origSalePrice, 0))* ( CASE WHEN ISNULL(origSalePrice, 0) = 0 THEN 0 ELSE 1  END ) as noSaleDeliveryOrigAmount,
                    ( CASE WHEN saleOrderIsPresent = 1
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleDeliveryBaseQuantity, 0)) ) < 0
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleInvoiceBaseQuantity, 0)) ) < 0
                           THEN 0
                           ELSE CASE WHEN ABS(ISNULL(saleDeliveryBaseQuantity, 0)) > 0
                                     THEN ( CASE WHEN isPresent = 1 OR isReceipt = 1 
                                                 THEN 
                                                      (CASE WHEN isReceipt = 1 
                                                            THEN ( (ISNULL(noSaleDeliveryBaseQuantityConvert, 0) * ISNULL(origTaxSalePrice, 0))
                                                                    - ISNULL(receiptBaseAmount, 0)
                                                                    + ISNULL(saleDeliveryOrigTaxAmount, 0)
                                                                    - ISNULL(saleInvoiceOrigDiscountAmount, 0) )  
                                                            ELSE ( (ISNULL(noSaleDeliveryBaseQuantityConvert, 0) * ISNULL(origTaxSalePrice, 0))
                                                                    - ISNULL(receiptBaseAmount, 0)
                                                                    + ISNULL(saleDeliveryOrigTaxAmount, 0)
                                                                    - ISNULL(saleInvoiceOrigDiscountAmount, 0) )
                                                       END)
                                                 ELSE ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                        * ISNULL(origTaxSalePrice, 0)
                                                        + ISNULL(saleDeliveryOrigTaxAmount, 0)
                                                        - ISNULL(saleInvoiceOrigDiscountAmount, 0) )
                                            END )
                                     ELSE ISNULL(origTaxSaleAmount, 0)
                                END
                      END )* ( CASE WHEN ISNULL(origSalePrice, 0) = 0 THEN 0 ELSE 1  END ) as  noSaleInvoiceOrigAmount,
                    (ISNULL(noSaleDeliveryBaseQuantity, 0)*ISNULL(basePrice, 0)) as  noBilledCostAmount,
                    (ISNULL(noSaleDeliveryBaseQuantityConvert, 0)*ISNULL(origTaxSalePrice, 0)+ISNULL(saleDeliveryOrigTaxAmount, 0)-ISNULL(origSettleAmount, 0))* ( CASE WHEN ISNULL(origSalePrice, 0) = 0 THEN 0 ELSE 1  END ) as  noOrigSettleAmount");
            }
            else
            {

                // Other modes compute tax-exclusive, tax and tax-inclusive amounts in both orig
                // and local figures, falling back to order-side amounts when nothing was
                // delivered. Tax is tax-inclusive minus tax-exclusive, e.g. (4 × 11.3 + 67.8 −
                // 33.9) − (4 × 10 + 60 − 30) = 79.1 − 70 = 9.1. noBilledCostAmount is (undelivered
                // + delivered − invoiced base) × basePrice, e.g. (4 + 6 − 3) × 5 = 35. In
                // noOrigSettleAmount the invoice tax-inclusive amount is subtracted and then added
                // back, so it cancels out.
                sb.Append(@"
                    ( CASE WHEN saleOrderIsPresent = 1
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleDeliveryBaseQuantity, 0)) ) < 0
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleInvoiceBaseQuantity, 0)) ) < 0
                           THEN 0
                           ELSE ( CASE WHEN isSaleInvoicePresent = 1
                                            OR isReceipt = 1 OR isSaleDeliveryPresent = 1
                                       THEN ( ISNULL(noSaleDeliveryQuantity, 0)
                                              + ISNULL(saleDeliveryQuantity, 0) - ISNULL(saleInvoiceQuantity, 0)
                                     --         - ISNULL(presentSaleInvoiceQuantity, 0) 
                                              - ISNULL(presentSaleDeliveryQuantity, 0)
                                              - ISNULL(receiptSaleDeliveryQuantity , 0))
                                       ELSE ( ISNULL(noSaleDeliveryQuantity, 0)
                                              + ISNULL(saleDeliveryQuantity, 0) - ISNULL(saleInvoiceQuantity, 0) )
                                  END )
                      END ) as  noSaleInvoiceQuantity,
                    ( CASE WHEN saleOrderIsPresent = 1
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleDeliveryBaseQuantity, 0)) ) < 0
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleInvoiceBaseQuantity, 0)) ) < 0
                           THEN 0
                           ELSE ( CASE WHEN isSaleInvoicePresent = 1
                                            OR isReceipt = 1 OR isSaleDeliveryPresent = 1
                                       THEN ( ISNULL(noSaleDeliverySubQuantity, 0)
                                              + ISNULL(saleDeliverySubQuantity, 0)
                                              - ISNULL(saleInvoiceSubQuantity, 0)
                                          --    - ISNULL(presentSaleInvoiceSubQuantity, 0) 
                                              - ISNULL(presentSaleDeliverySubQuantity, 0)
                                              - ISNULL(receiptSaleDeliverySubQuantity, 0) )
                                       ELSE ( ISNULL(noSaleDeliverySubQuantity, 0)
                                              + ISNULL(saleDeliverySubQuantity, 0)
                                              - ISNULL(saleInvoiceSubQuantity, 0) )
                                  END )
                      END ) as  noSaleInvoiceSubQuantity,
                    ( CASE WHEN saleOrderIsPresent = 1
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleDeliveryBaseQuantity, 0)) ) < 0
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleInvoiceBaseQuantity, 0)) ) < 0
                           THEN 0
                           ELSE ( CASE WHEN isSaleInvoicePresent = 1
                                            OR isReceipt = 1 OR isSaleDeliveryPresent = 1
                                       THEN ( ISNULL(noSaleDeliveryBaseQuantity, 0)
                                              + ISNULL(saleDeliveryBaseQuantity, 0)
                                              - ISNULL(saleInvoiceBaseQuantity, 0) 
                                           --   - ISNULL(presentSaleInvoiceBaseQuantity, 0) 
                                              - ISNULL(presentSaleDeliveryBaseQuantity, 0)
                                              - ISNULL(receiptSaleDeliveryBaseQuantity, 0) )
                                       ELSE ( ISNULL(noSaleDeliveryBaseQuantity, 0)
                                              + ISNULL(saleDeliveryBaseQuantity, 0)
                                              - ISNULL(saleInvoiceBaseQuantity, 0) )
                                  END )
                      END ) as  noSaleInvoiceBaseQuantity,

                    (ISNULL(noSaleDeliveryBaseQuantityConvert, 0)*ISNULL(origTaxSalePrice, 0))* ( CASE WHEN ISNULL(origSalePrice, 0) = 0 THEN 0 ELSE 1  END ) as noSaleDeliveryOrigAmount,
                    ( CASE WHEN saleOrderIsPresent = 1
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleDeliveryBaseQuantity, 0)) ) < 0
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleInvoiceBaseQuantity, 0)) ) < 0
                           THEN 0
                           ELSE CASE WHEN ABS(ISNULL(saleDeliveryBaseQuantity, 0)) > 0
                                     THEN ( CASE WHEN isSaleInvoicePresent = 1
                                                      OR isReceipt = 1 OR isSaleDeliveryPresent = 1
                                                 THEN ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                        * ISNULL(origSalePrice, 0)
                                                        + ISNULL(SaleDeliveryViewOrigDiscountAmount, 0)
                                                        - ISNULL(saleInvoiceOrigDiscountAmount, 0) )
                                                 ELSE ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                        * ISNULL(origSalePrice, 0)
                                                        + ISNULL(SaleDeliveryViewOrigDiscountAmount, 0)
                                                        - ISNULL(saleInvoiceOrigDiscountAmount, 0) )
                                            END )
                                     ELSE ISNULL(origSaleAmount, 0)
                                END
                      END )* ( CASE WHEN ISNULL(origSalePrice, 0) = 0 THEN 0 ELSE 1  END ) as  noSaleInvoiceOrigAmount,
                    ( CASE WHEN saleOrderIsPresent = 1
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleDeliveryBaseQuantity, 0)) ) < 0
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleInvoiceBaseQuantity, 0)) ) < 0
                           THEN 0
                           ELSE CASE WHEN ABS(ISNULL(saleDeliveryBaseQuantity, 0)) > 0
                                     THEN ( CASE WHEN isSaleInvoicePresent = 1
                                                      OR isReceipt = 1 OR isSaleDeliveryPresent = 1
                                                 THEN ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                        * ISNULL(origTaxSalePrice, 0)
                                                        + ISNULL(saleDeliveryOrigDiscountAmount, 0)
                                                        - ISNULL(saleInvoiceOrigTaxAmount, 0) )
                                                      - ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                          * ISNULL(origSalePrice, 0)
                                                          + ISNULL(SaleDeliveryViewOrigDiscountAmount, 0)
                                                          - ISNULL(saleInvoiceOrigDiscountAmount, 0) )
                                                 ELSE ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                        * ISNULL(origTaxSalePrice, 0)
                                                        + ISNULL(saleDeliveryOrigDiscountAmount, 0)
                                                        - ISNULL(saleInvoiceOrigTaxAmount, 0) )
                                                      - ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                          * ISNULL(origSalePrice, 0)
                                                          + ISNULL(SaleDeliveryViewOrigDiscountAmount, 0)
                                                          - ISNULL(saleInvoiceOrigDiscountAmount, 0) )
                                            END )
                                     ELSE ISNULL(origTaxSaleAmount, 0) - ISNULL(origSaleAmount, 0)
                                END
                      END )* ( CASE WHEN ISNULL(origSalePrice, 0) = 0 THEN 0 ELSE 1  END )  as  noSaleInvoiceOrigTax,
                    ( CASE WHEN saleOrderIsPresent = 1
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleDeliveryBaseQuantity, 0)) ) < 0
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleInvoiceBaseQuantity, 0)) ) < 0
                           THEN 0
                           ELSE CASE WHEN ABS(ISNULL(saleDeliveryBaseQuantity, 0)) > 0
                                     THEN ( CASE WHEN isSaleInvoicePresent = 1
                                                      OR isReceipt = 1 OR isSaleDeliveryPresent = 1
                                                 THEN ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                        * ISNULL(origTaxSalePrice, 0)
                                                        + ISNULL(saleDeliveryOrigDiscountAmount, 0)
                                                        - ISNULL(saleInvoiceOrigTaxAmount, 0) )
                                                 ELSE ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                        * ISNULL(origTaxSalePrice, 0)
                                                        + ISNULL(saleDeliveryOrigDiscountAmount, 0)
                                                        - ISNULL(saleInvoiceOrigTaxAmount, 0) )
                                            END )
                                     ELSE ISNULL(origTaxSaleAmount, 0)
                                END
                      END )* ( CASE WHEN ISNULL(origSalePrice, 0) = 0 THEN 0 ELSE 1  END )  as  noSaleInvoiceOrigTaxAmount,
                    ( CASE WHEN saleOrderIsPresent = 1
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleDeliveryBaseQuantity, 0)) ) < 0
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleInvoiceBaseQuantity, 0)) ) < 0
                           THEN 0
                           ELSE CASE WHEN ABS(ISNULL(saleDeliveryBaseQuantity, 0)) > 0
                                     THEN ( CASE WHEN isSaleInvoicePresent = 1
                                                      OR isReceipt = 1 OR isSaleDeliveryPresent = 1
                                                 THEN ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                        * ISNULL(salePrice, 0) + ISNULL(saleDeliveryAmount, 0)
                                                        - ISNULL(saleInvoiceAmount, 0) )
                                                     
                                                 ELSE ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                        * ISNULL(salePrice, 0) + ISNULL(saleDeliveryAmount, 0)
                                                        - ISNULL(saleInvoiceAmount, 0) )
                                            END )
                                     ELSE ISNULL(saleAmount, 0)
                                END
                      END )* ( CASE WHEN ISNULL(origSalePrice, 0) = 0 THEN 0 ELSE 1  END ) as  noSaleInvoiceAmount,
                    ( CASE WHEN saleOrderIsPresent = 1
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleDeliveryBaseQuantity, 0)) ) < 0
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleInvoiceBaseQuantity, 0)) ) < 0
                           THEN 0
                           ELSE CASE WHEN ABS(ISNULL(saleDeliveryBaseQuantity, 0)) > 0
                                     THEN ( CASE WHEN isSaleInvoicePresent = 1
                                                      OR isReceipt = 1 OR isSaleDeliveryPresent = 1
                                                 THEN ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                        * ISNULL(taxsalePrice, 0)
                                                        + ISNULL(saleDeliveryTaxAmount, 0)
                                                        - ISNULL(saleInvoiceTaxAmount, 0) )
                                                      - ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                          * ISNULL(salePrice, 0) + ISNULL(saleDeliveryAmount, 0)
                                                          - ISNULL(saleInvoiceAmount, 0) )
                                                 ELSE ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                        * ISNULL(taxsalePrice, 0)
                                                        + ISNULL(saleDeliveryTaxAmount, 0)
                                                        - ISNULL(saleInvoiceTaxAmount, 0) )
                                                      - ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                          * ISNULL(salePrice, 0) + ISNULL(saleDeliveryAmount, 0)
                                                          - ISNULL(saleInvoiceAmount, 0) )
                                            END )
                                     ELSE ISNULL(taxSaleAmount, 0) - ISNULL(saleAmount, 0)
                                END
                      END )* ( CASE WHEN ISNULL(origSalePrice, 0) = 0 THEN 0 ELSE 1  END )  as  noSaleInvoiceTax,
                    ( CASE WHEN saleOrderIsPresent = 1
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleDeliveryBaseQuantity, 0)) ) < 0
                                OR ( ABS(ISNULL(baseRdquantity, 0)) - ABS(ISNULL(saleInvoiceBaseQuantity, 0)) ) < 0
                           THEN 0
                           ELSE CASE WHEN ABS(ISNULL(saleDeliveryBaseQuantity, 0)) > 0
                                     THEN ( CASE WHEN isSaleInvoicePresent = 1
                                                      OR isReceipt = 1 OR isSaleDeliveryPresent = 1
                                                 THEN ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                        * ISNULL(taxsalePrice, 0)
                                                        + ISNULL(saleDeliveryTaxAmount, 0)
                                                        - ISNULL(saleInvoiceTaxAmount, 0) )                                       
                                                 ELSE ( ISNULL(noSaleDeliveryBaseQuantityConvert, 0)
                                                        * ISNULL(taxsalePrice, 0)
                                                        + ISNULL(saleDeliveryTaxAmount, 0)
                                                        - ISNULL(saleInvoiceTaxAmount, 0) )
                                            END )
                                     ELSE ISNULL(taxSaleAmount, 0)
                                END
                      END )* ( CASE WHEN ISNULL(origSalePrice, 0) = 0 THEN 0 ELSE 1  END )  as  noSaleInvoiceTaxAmount,

                    ((ISNULL(noSaleDeliveryBaseQuantity, 0)+ISNULL(saleDeliveryBaseQuantity, 0)-ISNULL(saleInvoiceBaseQuantity, 0))*ISNULL(basePrice, 0)) as  noBilledCostAmount,
                    ((ISNULL(noSaleDeliveryBaseQuantityConvert, 0)*ISNULL(origTaxSalePrice, 0)+ISNULL(saleDeliveryOrigDiscountAmount, 0)-ISNULL(saleInvoiceOrigTaxAmount, 0))+ISNULL(saleInvoiceOrigTaxAmount, 0)-ISNULL(origSettleAmount, 0))* ( CASE WHEN ISNULL(origSalePrice, 0) = 0 THEN 0 ELSE 1  END ) as noOrigSettleAmount");
            }

            // Stage two copies every stage-one column and adds the derived ones and rowIndex, an
            // identity starting at 1, into DbTempTableName. The stage-one table is not dropped
            // here; the next run drops it before reuse.
            session.execute(@" select rowIndex=Identity(int,1,1),*," + sb.ToString() + @" into " + sqlContext.DbTempTableName + @" from " + temp_0_tempTableName);

            // The rows already sit in DbTempTableName, so the returned text is a constant
            // statement.
            return "select 1 ";
        }

        /// <summary>
        /// The body is empty, so the reportSql text passed in is not used to build a table here.
        /// GetReportSql has already filled DbTempTableName.
        /// </summary>
        protected override void CreateDataBaseTableByReportSql(string reportSql)
        {
        }

        /// <summary>
        /// Builds the execution context from the query context and stores it in the inherited
        /// sqlContext. Only then does it call GetLeftJoinDictionary, which reads sqlContext through
        /// SCMHelper.GetSubUnit. Swapping those two steps would build the sub-unit joins from
        /// whatever sqlContext held before.
        /// </summary>
        protected override ExecutionReportSqlContext InitReportSqlContext(Ufida.T.BAP.Base.Report.ReportQueryContext c)
        {
            Ufida.T.BAP.BusinessApplication.Report.ReportSqlContextBuilder<ExecutionReportSqlContext> rp =
              new Ufida.T.BAP.BusinessApplication.Report.ExecutionReportSqlContextBuilder(c);

            sqlContext = rp.GenerateReportSqlContext();

            //联查字段和表的映射
            sqlContext.FieldsAndLeftTablesMappingInfo = GetLeftJoinDictionary();

            //全部明细和部分明细不显示的字段             
            sqlContext.NoShowFields.Add("saleDeliveryQuantity");
            sqlContext.NoShowFields.Add("saleDeliverySubQuantity");
            sqlContext.NoShowFields.Add("saleDeliveryBaseQuantity");
            sqlContext.NoShowFields.Add("saleDeliveryOrigDiscountAmount");
            sqlContext.NoShowFields.Add("saleDeliveryOrigTax");
            sqlContext.NoShowFields.Add("saleDeliveryOrigTaxAmount");
            sqlContext.NoShowFields.Add("saleDeliveryAmount");
            sqlContext.NoShowFields.Add("saleDeliveryTax");
            sqlContext.NoShowFields.Add("saleDeliveryTaxAmount");
            sqlContext.NoShowFields.Add("noSaleDeliveryQuantity");
            sqlContext.NoShowFields.Add("noSaleDeliverySubQuantity");
            sqlContext.NoShowFields.Add("noSaleDeliveryBaseQuantity");
            sqlContext.NoShowFields.Add("saleInvoiceBaseQuantity");
            sqlContext.NoShowFields.Add("saleInvoiceSubQuantity");
            sqlContext.NoShowFields.Add("saleInvoiceQuantity");
            sqlContext.NoShowFields.Add("saleInvoiceOrigDiscountAmount");
            sqlContext.NoShowFields.Add("saleInvoiceOrigTax");
            sqlContext.NoShowFields.Add("saleInvoiceOrigTaxAmount");
            sqlContext.NoShowFields.Add("saleInvoiceAmount");
            sqlContext.NoShowFields.Add("saleInvoiceTax");
            sqlContext.NoShowFields.Add("saleInvoiceTaxAmount");
            sqlContext.NoShowFields.Add("origSettleAmount");

            // This second group lists, by alias, each column computed in stage two of
            // GetReportSql. A new derived column needs its alias added here to be handled the same
            // way.
            sqlContext.NoShowFields.Add("noSaleDeliveryOrigAmount");
            sqlContext.NoShowFields.Add("noSaleDeliveryOrigTax");
            sqlContext.NoShowFields.Add("noSaleDeliveryOrigTaxAmount");
            sqlContext.NoShowFields.Add("noSaleDeliveryAmount");
            sqlContext.NoShowFields.Add("noSaleDeliveryTax");
            sqlContext.NoShowFields.Add("noSaleDeliveryTaxAmount");
            sqlContext.NoShowFields.Add("noSaleInvoiceQuantity");
            sqlContext.NoShowFields.Add("noSaleInvoiceSubQuantity");
            sqlContext.NoShowFields.Add("noSaleInvoiceBaseQuantity");
            sqlContext.NoShowFields.Add("noSaleInvoiceOrigAmount");
            sqlContext.NoShowFields.Add("noSaleInvoiceOrigTax");
            sqlContext.NoShowFields.Add("noSaleInvoiceOrigTaxAmount");
            sqlContext.NoShowFields.Add("noSaleInvoiceAmount");
            sqlContext.NoShowFields.Add("noSaleInvoiceTax");
            sqlContext.NoShowFields.Add("noSaleInvoiceTaxAmount");
            sqlContext.NoShowFields.Add("noBilledCostAmount");
            sqlContext.NoShowFields.Add("noOrigSettleAmount");


            // Maps subUnitName to the name column of the ReportSubunitName alias. Maps subquantity
            // to the same GetReportSubQuantity expression, with the same precision and aliases,
            // that the select list uses for the stock line.
            sqlContext.SpecialFields.Add("subUnitName", "ReportSubunitName.name");
            sqlContext.SpecialFields.Add("subquantity", SCMHelper.GetReportSubQuantity(this.QuantityPrecision, "BaseUnit", "RDRecordDetailDTO.idbaseunit", "RDRecordDetailDTO.basequantity", "RDRecordDetailDTO.subQuantity"));
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();

            return sqlContext;
        }

        /// <summary>
        /// Maps each permission entity to the column or columns that carry it, all on RDRecord or
        /// RDRecordDetailDTO. Partner permission is given as a comma-separated pair: the record's
        /// partner and its settle customer.
        /// </summary>
        private Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();

            dataAuthFieldMapping["DepartmentDTO"] = "RDRecord.iddepartment";
            dataAuthFieldMapping["InventoryDTO"] = "RDRecordDetailDTO.idinventory";
            dataAuthFieldMapping["PersonDTO"] = "RDRecord.idclerk";
            dataAuthFieldMapping["PartnerDTO"] = "RDRecord.idpartner,RDRecord.idSettleCustomer";
            dataAuthFieldMapping["UserDTO"] = "RDRecord.makerid";
            dataAuthFieldMapping["ProjectDTO"] = "RDRecordDetailDTO.idproject";
            dataAuthFieldMapping["WarehouseDTO"] = "RDRecordDetailDTO.idwarehouse";

            return dataAuthFieldMapping;
        }

        #region 获取字段与表关联关系

        /// <summary>
        /// Maps each alias the report may use to a GetLeftTableMapping entry with five parts. These
        /// are the table, the join keyword, the alias or aliases it depends on, the ON condition,
        /// and a flag that is "true" only for the root entry. InitReportSqlContext and
        /// ExecuteAssociate both use this mapping, so an edit affects the report and its drill-down
        /// filters alike.
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> GetLeftJoinDictionary()
        {
            Dictionary<string, Dictionary<string, string>> dicLeftJoin = new Dictionary<string, Dictionary<string, string>>();

            #region 表头

            // Root entry: the stock detail table under alias RDRecordDetailDTO, introduced with "
            // from " and depending on nothing.
            dicLeftJoin["RDRecordDetailDTO"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from ", "", "", "true");
            // The head join keeps the two fixed stock voucher types and excludes two fixed source
            // voucher types. The fallback join in GetReportSql excludes only the first of those
            // two.
            dicLeftJoin["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord ", " INNER join  ", "RDRecordDetailDTO", "RDRecordDetailDTO.idRDRecordDTO=RDRecord.id and (idvouchertype='BB007F33-C0F0-4A19-8588-1E0E314D1F56'or idvouchertype='EB475F0D-3379-4568-BB37-77877E830594') and (RDRecordDetailDTO.idsourcevouchertype<>'5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16' or RDRecordDetailDTO.idsourcevouchertype is null) and (RDRecordDetailDTO.idsourcevouchertype<>'201720E7-82F9-4C1F-AEA9-0892A121EACD' or RDRecordDetailDTO.idsourcevouchertype is null)", "false");

            dicLeftJoin["RDRecord_BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType ", " left join  ", "RDRecord", "RDRecord.idbusitype=RDRecord_BusinessType.id", "false");

            dicLeftJoin["RDRecord_Customer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", " left join  ", "RDRecord", "RDRecord.idpartner=RDRecord_Customer.id", "false");
            dicLeftJoin["RDRecord_Customer_District"] = ReportSqlBuilder.GetLeftTableMapping("AA_District ", " left join  ", "RDRecord_Customer", "RDRecord_Customer.iddistrict=RDRecord_Customer_District.id", "false");
            dicLeftJoin["RDRecord_Customer_PartnerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join  ", "RDRecord_Customer", "RDRecord_Customer.idpartnerclass=RDRecord_Customer_PartnerClass.id", "false");

            dicLeftJoin["RDRecordDetailDTO_Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " left join  ", "RDRecordDetailDTO", "RDRecordDetailDTO.idwarehouse=RDRecordDetailDTO_Warehouse.id", "false");
            dicLeftJoin["RDRecord_Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join  ", "RDRecord", "RDRecord.iddepartment=RDRecord_Department.id", "false");
            dicLeftJoin["RDRecord_Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join  ", "RDRecord", "RDRecord.idclerk=RDRecord_Clerk.id", "false");

            dicLeftJoin["RDRecord_Customer_SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join  ", "RDRecord_Customer", "RDRecord_Customer.idsaleman=RDRecord_Customer_SaleMan.id", "false");
            dicLeftJoin["RDRecord_Customer_SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join  ", "RDRecord_Customer", "RDRecord_Customer.idsaledepartment=RDRecord_Customer_SaleDepartment.id", "false");
            dicLeftJoin["RDRecord_RDStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle ", " left join  ", "RDRecord", "RDRecord.idrdstyle=RDRecord_RDStyle.id", "false");
            dicLeftJoin["TransportType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join  ", "RDRecord", "RDRecord.transportType=TransportType.id", "false");
            dicLeftJoin["RDRecord_VoucherState"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join  ", "RDRecord", "RDRecord_VoucherState.id=RDRecord.voucherState", "false");
            dicLeftJoin["RDRecord_SaleDeliveryVoucherState"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join  ", "RDRecord", "RDRecord.deliveryState=RDRecord_SaleDeliveryVoucherState.id", "false");

            #endregion

            #region 表体


            // Inventory and BaseUnit are inner joins in this mapping, so when the framework pulls
            // them in, lines without a matching inventory or base unit drop out. The fallback
            // joins for the same aliases in GetReportSql are left joins.
            dicLeftJoin["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", " Inner join  ", "RDRecordDetailDTO", "RDRecordDetailDTO.idinventory=Inventory.id", "false");
            dicLeftJoin["Inventory_InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass ", " left join  ", "Inventory", "Inventory.idinventoryclass=Inventory_InventoryClass.id", "false");
            dicLeftJoin["Unit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join  ", "RDRecordDetailDTO", "RDRecordDetailDTO.idunit=Unit.id", "false");
            dicLeftJoin["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join  ", "RDRecordDetailDTO", "RDRecordDetailDTO.idsubunit=SubUnit.id", "false");
            dicLeftJoin["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " Inner join  ", "RDRecordDetailDTO", "RDRecordDetailDTO.idbaseunit=BaseUnit.id", "false");
            dicLeftJoin["unitByStock"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join  ", "Inventory", "inventory.idunitbyStock = unitByStock.id", "false");
            dicLeftJoin["SaleOrder_Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency ", " left join  ", "RDRecord", "RDRecord.idCurrency=SaleOrder_Currency.id", "false");
            dicLeftJoin["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan", "left join", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false");
            dicLeftJoin["CustomerType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "RDRecord_Customer", "RDRecord_Customer.CustomerType=CustomerType.id", "false");
            dicLeftJoin["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project ", " left join ", "RDRecordDetailDTO", "RDRecordDetailDTO.idproject=Project.id", "false");
            dicLeftJoin["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
            dicLeftJoin["SettleCustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "SettleCustomer", "SettleCustomer.idpartnerClass=SettleCustomerClass.id", "false");
            dicLeftJoin["SettleCustomer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", " left join ", "RDRecord", "RDRecord.idSettleCustomer=SettleCustomer.id", "false");
            dicLeftJoin["SettleCustomerSaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "SettleCustomer", "SettleCustomer.idSaleMan=SettleCustomerSaleMan.id", "false");
            dicLeftJoin["SettleCustomerSaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "SettleCustomer", "SettleCustomer.Idsaledepartment=SettleCustomerSaleDepartment.id", "false");
            // Brand joins a subquery of enum items limited to one fixed enum id, matched on the
            // inventory's productInfo column.
            dicLeftJoin["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");
            dicLeftJoin["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false");
            dicLeftJoin["Member"] = ReportSqlBuilder.GetLeftTableMapping("AA_DR_Member", "Left join", "RDRecord", "RDRecord.idMember=Member.id", "false");
            // Both sub-unit entries depend on three aliases and take the inventory column named by
            // SCMHelper.GetSubUnit, so they need sqlContext to be set. ReportSubunitName also
            // skips units whose isSingleUnit is 1.
            dicLeftJoin["ReportSubunitName"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "Left join", "RDRecordDetailDTO,Inventory,BaseUnit", "inventory." + SCMHelper.GetSubUnit(sqlContext, DefaultUnit) + "=ReportSubunitName.id and ReportSubunitName.isSingleUnit!=1", "False");
            dicLeftJoin["ReportSubunitPrice"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice", "left join", "RDRecordDetailDTO,Inventory,BaseUnit", "ReportSubunitPrice.idunit=inventory." + SCMHelper.GetSubUnit(sqlContext, DefaultUnit) + "  and inventory.id=ReportSubunitPrice.Idinventory", "false");

            #endregion

            return dicLeftJoin;
        }
        #endregion

        #region IReportAssociate 成员

        /// <summary>
        /// Returns, as DetailIDSql, a query for the detail ids a linked report should show. It
        /// builds its own ReportSqlContext, separate from sqlContext, with this report's join
        /// mapping, to get the WHERE text. It then picks the query by report type, the reportname
        /// query string value and sAAccount. The report names tested are distinct, so at most one
        /// of them applies per call.
        /// </summary>
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            Ufida.T.BAP.BusinessApplication.Report.ReportSqlContextBuilder<
               ReportSqlContext> te = new Ufida.T.BAP.BusinessApplication.Report.ReportSqlContextBuilder<ReportSqlContext>(c);

            ReportSqlContext rp2context = te.GenerateReportSqlContext();
            rp2context.FieldsAndLeftTablesMappingInfo = GetLeftJoinDictionary();

            string where = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetWhereSql(rp2context);
            // Default: every stock detail id matching the user's filter. It stays in force when no
            // report name below matches.
            string sql = " select id from ST_RDRecord_b RDRecordDetailDTO " + where;

            // execute is true exactly when the request is for the detail report type.
            bool execute = false;
            if (rp2context.ReportType == ReportType.Detail)
            {
                execute = true;
            }
            else
            {
                execute = false;
            }

            if (execute)
            {
                string voucherId = string.Empty;
                // Lower-cases the clicked line's id and doubles any single quotes before embedding
                // it in string literals. The default query then selects just that stock detail
                // line.
                voucherId = rp2context.QueryString["voucherid"].ToLower().Replace("'", "''");
                sql = " select id from ST_RDRecord_b RDRecordDetailDTO where id='" + voucherId + "'";

                // Drilling into delivery details selects delivery lines sourced from the clicked
                // stock line within the SaleDeliveryDate range.
                if (rp2context.QueryString["reportname"].ToLower() == "sa_saledeliverydetailrpt")
                {
                    sql = @"SELECT SaleDeliveryDetailDTO.id FROM Sa_SaleDelivery_b AS SaleDeliveryDetailDTO
                           left join Sa_SaleDelivery on SaleDeliveryDetailDTO.idSaleDeliveryDTO=Sa_SaleDelivery.id
                           WHERE SaleDeliveryDetailDTO.sourceVoucherDetailId in ('" + voucherId + "') " + SCMHelper.GetVoucherDate(rp2context, "SaleDeliveryDate", "Sa_SaleDelivery.voucherdate");
                }
                // Invoice details go one hop further: invoice lines sourced from the delivery
                // lines of the clicked stock line, with no date condition.
                if (rp2context.QueryString["reportname"].ToLower() == "sa_saleinvoicedetailrpt")
                {
                    sql = @"SELECT id FROM SA_SaleInvoice_b AS SaleInvoiceDetailDTO WHERE SaleInvoiceDetailDTO.sourceVoucherDetailId in (SELECT id FROM Sa_SaleDelivery_b AS SaleDeliveryDetailDTO WHERE SaleDeliveryDetailDTO.sourceVoucherDetailId in ('" + voucherId + "'))";
                }

                // For the receivables execution report, mode "0" selects delivery lines and the
                // other modes select invoice lines through delivery lines.
                if (sAAccount == "0")
                {
                    if (rp2context.QueryString["reportname"].ToLower() == "arap_receivevoucherexecuterpt")
                    {
                        sql = @"SELECT id FROM Sa_SaleDelivery_b AS SaleDeliveryDetailDTO WHERE SaleDeliveryDetailDTO.sourceVoucherDetailId in ('" + voucherId + "')";
                    }
                }
                else
                {
                    if (rp2context.QueryString["reportname"].ToLower() == "arap_receivevoucherexecuterpt")
                    {
                        sql = @"SELECT id FROM SA_SaleInvoice_b AS SaleInvoiceDetailDTO WHERE SaleInvoiceDetailDTO.sourceVoucherDetailId in (SELECT id FROM Sa_SaleDelivery_b AS SaleDeliveryDetailDTO WHERE SaleDeliveryDetailDTO.sourceVoucherDetailId in ('" + voucherId + "'))";
                    }

                }
            }
            else
            {
                // For the dispatch detail report, collection drill-down starts from the filtered
                // stock lines. Mode "0" keeps lines not fully delivered in base quantity, or whose
                // delivery tax-inclusive amount exceeds the settled amount. The other modes run
                // the same test against invoice lines reached through delivery lines.
                if (rp2context.QueryString["reportname"].ToLower() == "st_saledispatchdetailrpt")
                {
                    #region 发货清单
                    if (sAAccount == "0")
                    {
                        sql = @" select RDRecordDetailDTO.id from ST_RDRecord_b RDRecordDetailDTO LEFT JOIN SA_SaleDelivery_b SaleDeliveryDetailDTO ON SaleDeliveryDetailDTO.sourceVoucherDetailId = RDRecordDetailDTO.id " + where + @" 
                                AND ( ( ABS(ISNULL(RDRecordDetailDTO.basequantity, 0)) > ABS(ISNULL(SaleDeliveryDetailDTO.basequantity,0)) )
                                   OR ( ABS(ISNULL(SaleDeliveryDetailDTO.origTaxAmount, 0)) > ABS(ISNULL(SaleDeliveryDetailDTO.origSettleAmount,0)) )
                                    )";
                    }
                    else
                    {
                        sql = @" select RDRecordDetailDTO.id from ST_RDRecord_b RDRecordDetailDTO LEFT JOIN SA_SaleDelivery_b SaleDeliveryDetailDTO ON SaleDeliveryDetailDTO.sourceVoucherDetailId = RDRecordDetailDTO.id LEFT JOIN SA_SaleInvoice_b SaleInvoiceDetailDTO ON SaleInvoiceDetailDTO.sourceVoucherDetailId = SaleDeliveryDetailDTO.id" + where + @"
                                        AND ( ( ABS(ISNULL(RDRecordDetailDTO.basequantity, 0)) > ABS(ISNULL(SaleInvoiceDetailDTO.basequantity,0)) )
                                           OR ( ABS(ISNULL(SaleInvoiceDetailDTO.origTaxAmount, 0)) > ABS(ISNULL(SaleInvoiceDetailDTO.origSettleAmount,0)) )
                                            )";
                    }
                    #endregion
                }

                // The other report names wrap the current sql as a subquery of stock ids. Delivery
                // details take one hop to delivery lines; invoice details take two, delivery then
                // invoice.
                if (rp2context.QueryString["reportname"].ToLower() == "sa_saledeliverydetailrpt")
                {
                    sql = @"SELECT id FROM Sa_SaleDelivery_b AS SaleDeliveryDetailDTO WHERE SaleDeliveryDetailDTO.sourceVoucherDetailId in (" + sql + ")";
                }
                if (rp2context.QueryString["reportname"].ToLower() == "sa_saleinvoicedetailrpt")
                {
                    sql = @"SELECT id FROM SA_SaleInvoice_b AS SaleInvoiceDetailDTO WHERE SaleInvoiceDetailDTO.sourceVoucherDetailId in (SELECT id FROM Sa_SaleDelivery_b AS SaleDeliveryDetailDTO WHERE SaleDeliveryDetailDTO.sourceVoucherDetailId in (" + sql + "))";
                }

                // The receivables report hop again depends on sAAccount, this time wrapping the
                // stock id query.
                if (sAAccount == "0")
                {
                    if (rp2context.QueryString["reportname"].ToLower() == "arap_receivevoucherexecuterpt")
                    {
                        sql = @"SELECT id FROM Sa_SaleDelivery_b AS SaleDeliveryDetailDTO WHERE SaleDeliveryDetailDTO.sourceVoucherDetailId in (" + sql + ")";
                    }
                }
                else
                {
                    if (rp2context.QueryString["reportname"].ToLower() == "arap_receivevoucherexecuterpt")
                    {
                        sql = @"SELECT id FROM SA_SaleInvoice_b AS SaleInvoiceDetailDTO WHERE SaleInvoiceDetailDTO.sourceVoucherDetailId in (SELECT id FROM Sa_SaleDelivery_b AS SaleDeliveryDetailDTO WHERE SaleDeliveryDetailDTO.sourceVoucherDetailId in (" + sql + "))";
                    }

                }
            }

            // Only DetailIDSql is set on the result.
            ReportAssociateResult result = new ReportAssociateResult();
            result.DetailIDSql = sql;
            return result;
        }
        #endregion

        /// <summary>
        ///  略含劳务Where
        /// </summary>
        /// <param name="IsLaborCost">值（02 不含劳务 03 只含劳务 01 全部）</param>
        /// <returns></returns>
        private string ReturnInventoryWhere(string IsLaborCost)
        {
            string Where = string.Empty;
            // "01" yields a single space. "02" and "03" test Inventory.IsLaborCost for 0 and 1.
            // Any other code returns an empty string, so no labor condition is added.
            if (IsLaborCost == "01")
            {
                Where = " ";
            }
            else if (IsLaborCost == "02")
            {
                Where = " and Inventory.IsLaborCost = 0 ";
            }
            else if (IsLaborCost == "03")
            {
                Where = " and Inventory.IsLaborCost = 1 ";
            }
            return Where.ToString();
        }
    }
}
