/*
 * Builds SQL fragments for sale order trace reports: subclasses implement Query and put their
 * statements together from these pieces. The constructor reads the sales and purchase options
 * once, and those flags decide whether amount subqueries keep delivery and arrival tables or are
 * rewritten by string replacement to use invoice tables. The detail-id builders turn the report's
 * tree-node selection and filters into an OQL condition and pass it to DTOPersister to get a SQL
 * select of sale order detail ids. The In-where helpers wrap that select in an IN clause on a
 * chosen column. Several returned fragments still hold brace placeholders such as {flagb}, which
 * the caller must replace before running the SQL.
 */
using System;
using System.Collections.Generic;

using System.Data;
using Ufida.T.SA.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.PU.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SA.BE;
using Ufida.T.SA.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.SA.BE.Impl;
using System.Text.RegularExpressions;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SCM.Base.Impl;
using Ufida.T.EAP.DBLayer;

namespace Ufida.T.SA.Report.Service
{
    public abstract class AbstractSaleOrderTraceQuery : ISaleOrderTraceQuery
    {
        /// <summary>
        /// Backing flag for IsAmountBySaleDelivery, set from the sales option in the constructor.
        /// When false, the sale helpers and FormatForPurchaseSettle rewrite delivery or arrival SQL
        /// to use invoice tables.
        /// </summary>
        public bool isAmountBySaleDelivery = false;
        public bool IsAmountBySaleDelivery
        {
            get
            {
                return this.isAmountBySaleDelivery;
            }
        }

        /// <summary>
        /// Backing flag for IsAmountByPurchaseArrival, set from the purchase option in the
        /// constructor. None of the helpers here read it; they all branch on
        /// IsAmountBySaleDelivery.
        /// </summary>
        public bool isAmountByPurchaseArrival = false;
        public bool IsAmountByPurchaseArrival
        {
            get
            {
                return this.isAmountByPurchaseArrival;
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so these services are resolved by
        /// the time the constructor queries the options.
        /// </summary>
        private Ufida.T.SA.Interface.ISaleOptionService saleOptionService = ServiceFactory.getService(typeof(Ufida.T.SA.Interface.ISaleOptionService)) as Ufida.T.SA.Interface.ISaleOptionService;
        private Ufida.T.PU.Interface.IPurchaseOption purchaseOptionService = ServiceFactory.getService(typeof(Ufida.T.PU.Interface.IPurchaseOption)) as Ufida.T.PU.Interface.IPurchaseOption;
        private Ufida.T.EAP.QueryExt.Interface.ISearchService searchService = ServiceFactory.getService(typeof(Ufida.T.EAP.QueryExt.Interface.ISearchService)) as Ufida.T.EAP.QueryExt.Interface.ISearchService;

        /// <summary>
        /// Reads both options once per instance. A change to the settings later does not affect an
        /// existing query object.
        /// </summary>
        protected AbstractSaleOrderTraceQuery()
        {
            isAmountBySaleDelivery = saleOptionService.IsAmountBySaleDelivery();
            isAmountByPurchaseArrival = purchaseOptionService.IsAmountByPurchaseArrival();
        }

        /// <summary>
        /// Each concrete trace report builds and runs its own statement from the parameter
        /// dictionary. The helpers below expect keys such as TreeNodeType, ID, TreeWhereOql and
        /// IsLaborCost to be present.
        /// </summary>
        public abstract DataTable Query(Dictionary<string, object> queryParameters);

        #region 销售相关函数
        /// <summary>
        /// In invoice mode, maps delivery-detail column references in a caller's SQL to their
        /// invoice-side names. In delivery mode the string is returned unchanged.
        /// </summary>
        protected string FormatForSaleSettle(string str)
        {
            if (!this.IsAmountBySaleDelivery)
            {
                Regex.Replace(str, "SA_SaleDelivery_b", "SA_SaleInvoice_b", RegexOptions.IgnoreCase);
                // Plain String.Replace is ordinal and case-sensitive, so only this exact spelling
                // of the column reference is rewritten.
                str = str.Replace("SaleDeliveryDetailDTO.sourceVoucherId", "SaleDeliveryDetailDTO.SaleOrderId");
                // The search text ends with a space, so only a reference followed by a space
                // matches. For example, "[SaleDeliveryDetailDTO].SaleOrderDetailId =" becomes
                // "[SaleDeliveryDetailDTO].SourceVoucherDetailID =".
                str = str.Replace("[SaleDeliveryDetailDTO].SaleOrderDetailId ", "[SaleDeliveryDetailDTO].SourceVoucherDetailID");
            }
            return str;
        }

        /// <summary>
        /// Does the same rewrite as FormatForSaleSettle for receivable and payable SQL, except that
        /// the detail reference maps to SaleOrderDetailID instead of SourceVoucherDetailID.
        /// </summary>
        protected string FormatForSaleArap(string str)
        {

            if (!this.IsAmountBySaleDelivery)
            {
                Regex.Replace(str, "SA_SaleDelivery_b", "SA_SaleInvoice_b", RegexOptions.IgnoreCase);
                
                str = str.Replace("SaleDeliveryDetailDTO.sourceVoucherId", "SaleDeliveryDetailDTO.SaleOrderId");
                // As in FormatForSaleSettle, the trailing space in the search text means only a
                // space-terminated reference is replaced.
                str = str.Replace("[SaleDeliveryDetailDTO].SaleOrderDetailId ", "[SaleDeliveryDetailDTO].SaleOrderDetailID");
            }
            return str;

        }

        /// <summary>
        /// Returns a correlated subquery column named ReceiveAmount. It sums receipt and payment
        /// detail amounts linked to the delivery or invoice details whose source relation points at
        /// the outer query's [SaleOrderDetailDTO].id.
        /// </summary>
        protected string FormatForSalePay()
        {
            // {flagBySourceR} is left for the caller to replace. The outer statement must expose
            // an alias [SaleOrderDetailDTO] for the correlation to resolve. isnull turns unmatched
            // left-joined rows into 0, but sum over no rows still gives NULL.
            string saleDeliveryAuthPay = @" (select sum(isnull(ArapReceivePaymentDetailDTO.OrigCurrentAmount,0)) from  [SA_SaleDelivery_b] [SaleDeliveryDetailDTO]
                             LEFT OUTER JOIN [ARAP_ReceivePayment_b] [ArapReceivePaymentDetailDTO] ON SaleDeliveryDetailDTO.id=ArapReceivePaymentDetailDTO.voucherdetailid
                             LEFT OUTER JOIN [ARAP_ReceivePayment] [ArapReceivePayment] on [ArapReceivePaymentDetailDTO].idArapReceivePaymentDTO=[ArapReceivePayment].id

                              LEFT OUTER JOIN [SA_SaleDelivery] [SA_SaleDeliveryDTO] ON [SA_SaleDeliveryDTO].id=[SaleDeliveryDetailDTO].idSaleDeliveryDTO   

                             LEFT OUTER JOIN [AA_Inventory] [Inventory] ON [Inventory].id=[SaleDeliveryDetailDTO].idInventory
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] ON [BaseUnit].id=[SaleDeliveryDetailDTO].idBaseUnit
                             LEFT OUTER JOIN [AA_Partner] [ArapReceivePayment.Partner] on [ArapReceivePayment].idpartner=[ArapReceivePayment.Partner].id 
left join SA_SaleDeliverySourceRelation SaleDeliverySourceRelation on SaleDeliverySourceRelation.idSaleDeliveryDetailDTO=[SaleDeliveryDetailDTO].id and SaleDeliverySourceRelation.voucherId =[SA_SaleDeliveryDTO].id 

where {flagBySourceR} and SaleDeliverySourceRelation.sourceVoucherDetailId=[SaleOrderDetailDTO].id ) as ReceiveAmount";
            // In invoice mode, table, alias and key names are swapped. The order of the
            // replacements matters, as traced on the following lines.
            if (!this.IsAmountBySaleDelivery)
            {
                
                // This runs before the shorter "SA_SaleDelivery" pattern so the detail table
                // becomes SA_SaleInvoice_b and is not matched again.
                saleDeliveryAuthPay = saleDeliveryAuthPay.Replace("SA_SaleDelivery_b", "SA_SaleInvoice_b");
                // Also rewrites every longer name that starts with this text. For example,
                // [SA_SaleDelivery] becomes [SA_SaleInvoice], alias [SA_SaleDeliveryDTO] becomes
                // [SA_SaleInvoiceDTO], and SA_SaleDeliverySourceRelation becomes
                // SA_SaleInvoiceSourceRelation.
                saleDeliveryAuthPay = saleDeliveryAuthPay.Replace("SA_SaleDelivery", "SA_SaleInvoice");
                saleDeliveryAuthPay = saleDeliveryAuthPay.Replace("idSaleDeliveryDTO", "idSaleInvoiceDTO");
                // The relation alias SaleDeliverySourceRelation has no SA_ prefix, so the previous
                // steps leave it alone. Only its join column is renamed here.
                saleDeliveryAuthPay = saleDeliveryAuthPay.Replace("SaleDeliverySourceRelation.idSaleDeliveryDetailDTO=", "SaleDeliverySourceRelation.idSaleInvoiceDetailDTO=");
            }

            return saleDeliveryAuthPay;
        }

        /// <summary>
        /// Returns a correlated subquery column named ARAPStrikeBalanceAmount. It totals
        /// strike-balance amounts linked to the delivery or invoice details of the outer
        /// [SaleOrderDetailDTO].
        /// </summary>
        protected string ForSaleSetter()
        {
            // The inner union has six branches. The first two take first-side and second-side
            // details for every business type except the two fixed ids. The last four take
            // first-side and second-side details for each of those two ids, but only where the
            // first and second partner are the same. The outer select sums the branch totals.
            // {flagb} and {flagCustomerArapStrikeBalance} are left for the caller to fill.
            string saleDeliveryAuth = @" (select sum(temp.amount)  from (select sum (ArapStrikeBalanceFirstDetailDTO.OrigCurrentAmount)  as amount from SA_SaleDelivery_b SaleDeliveryDetailDTO                               
    LEFT OUTER JOIN [ARAP_StrikeBalance_FirstDetail] [ArapStrikeBalanceFirstDetailDTO] ON SaleDeliveryDetailDTO.id=ArapStrikeBalanceFirstDetailDTO.VoucherDetailID
    LEFT OUTER JOIN [ARAP_StrikeBalance] [ArapStrikeBalance] on [ArapStrikeBalanceFirstDetailDTO].idArapStrikeBalanceDTO=[ArapStrikeBalance].id    
    LEFT OUTER JOIN [SA_SaleDelivery] [SA_SaleDeliveryDTO] ON [SA_SaleDeliveryDTO].id=[SaleDeliveryDetailDTO].idSaleDeliveryDTO   
    LEFT OUTER JOIN [AA_Inventory] [Inventory] ON [Inventory].id=[SaleDeliveryDetailDTO].idInventory
    LEFT OUTER JOIN [AA_Unit] [BaseUnit] ON [BaseUnit].id=SaleDeliveryDetailDTO.idBaseUnit
    LEFT OUTER JOIN [AA_Partner] [ArapStrikeBalance.FirstPartner] on [ArapStrikeBalance].idfirstpartner=[ArapStrikeBalance.FirstPartner].id
         where {flagb} and {flagCustomerArapStrikeBalance} and SaleDeliveryDetailDTO.saleOrderDetailId=[SaleOrderDetailDTO].id
        and [ArapStrikeBalance].idbusitype not in ('2CF3FBDE-DD73-41B8-A0F9-58E144200476','AC5C5D9E-FA21-4FFE-8DAB-4718E40E1E9B')

union 

select sum (ArapStrikeBalanceSecondDetailDTO.OrigCurrentAmount) as amount from SA_SaleDelivery_b SaleDeliveryDetailDTO                               
    LEFT OUTER JOIN [ARAP_StrikeBalance_SecondDetail] [ArapStrikeBalanceSecondDetailDTO] ON SaleDeliveryDetailDTO.id=ArapStrikeBalanceSecondDetailDTO.VoucherDetailID
    LEFT OUTER JOIN [ARAP_StrikeBalance] [ArapStrikeBalance] on [ArapStrikeBalanceSecondDetailDTO].idArapStrikeBalanceDTO=[ArapStrikeBalance].id    
    LEFT OUTER JOIN [SA_SaleDelivery] [SA_SaleDeliveryDTO] ON [SA_SaleDeliveryDTO].id=[SaleDeliveryDetailDTO].idSaleDeliveryDTO   
    LEFT OUTER JOIN [AA_Inventory] [Inventory] ON [Inventory].id=[SaleDeliveryDetailDTO].idInventory
    LEFT OUTER JOIN [AA_Unit] [BaseUnit] ON [BaseUnit].id=SaleDeliveryDetailDTO.idBaseUnit
    LEFT OUTER JOIN [AA_Partner] [ArapStrikeBalance.FirstPartner] on [ArapStrikeBalance].idSecondPartner=[ArapStrikeBalance.FirstPartner].id
         where {flagb} and {flagCustomerArapStrikeBalance} and SaleDeliveryDetailDTO.saleOrderDetailId=[SaleOrderDetailDTO].id 
        and [ArapStrikeBalance].idbusitype not in ('2CF3FBDE-DD73-41B8-A0F9-58E144200476','AC5C5D9E-FA21-4FFE-8DAB-4718E40E1E9B')
                --应收冲应收和应付冲应付 （加了转入和转出相同限制）
                Union
                            SELECT Sum(arapstrikebalancefirstdetaildto.origcurrentamount) AS amount
                            FROM   sa_saledelivery_b saledeliverydetaildto
                                   LEFT OUTER JOIN [ARAP_StrikeBalance_FirstDetail] [ArapStrikeBalanceFirstDetailDTO]
                                     ON saledeliverydetaildto.id = arapstrikebalancefirstdetaildto.voucherdetailid
                                   LEFT OUTER JOIN [ARAP_StrikeBalance] [ArapStrikeBalance]
                                     ON [ArapStrikeBalanceFirstDetailDTO].idarapstrikebalancedto = [ArapStrikeBalance].id
                                   LEFT OUTER JOIN [SA_SaleDelivery] [SA_SaleDeliveryDTO]
                                     ON [SA_SaleDeliveryDTO].id = [SaleDeliveryDetailDTO].idsaledeliverydto
                                   LEFT OUTER JOIN [AA_Inventory] [Inventory]
                                     ON [Inventory].id = [SaleDeliveryDetailDTO].idinventory
                                   LEFT OUTER JOIN [AA_Unit] [BaseUnit]
                                     ON [BaseUnit].id = saledeliverydetaildto.idbaseunit
                                   LEFT OUTER JOIN [AA_Partner] [ArapStrikeBalance.FirstPartner]
                                     ON [ArapStrikeBalance].idfirstpartner = [ArapStrikeBalance.FirstPartner].id
                            WHERE  {flagb} and {flagCustomerArapStrikeBalance} 
                                   and SaleDeliveryDetailDTO.saleOrderDetailId=[SaleOrderDetailDTO].id
                                   and ArapStrikeBalance.idfirstpartner=ArapStrikeBalance.idsecondpartner
                                   and [ArapStrikeBalance].idbusitype='2CF3FBDE-DD73-41B8-A0F9-58E144200476'
                            UNION 
                            SELECT Sum(arapstrikebalanceseconddetaildto.origcurrentamount) AS amount
                            FROM   sa_saledelivery_b saledeliverydetaildto
                                   LEFT OUTER JOIN [ARAP_StrikeBalance_SecondDetail] [ArapStrikeBalanceSecondDetailDTO]
                                     ON saledeliverydetaildto.id = arapstrikebalanceseconddetaildto.voucherdetailid
                                   LEFT OUTER JOIN [ARAP_StrikeBalance] [ArapStrikeBalance]
                                     ON [ArapStrikeBalanceSecondDetailDTO].idarapstrikebalancedto = [ArapStrikeBalance].id
                                   LEFT OUTER JOIN [SA_SaleDelivery] [SA_SaleDeliveryDTO]
                                     ON [SA_SaleDeliveryDTO].id = [SaleDeliveryDetailDTO].idsaledeliverydto
                                   LEFT OUTER JOIN [AA_Inventory] [Inventory]
                                     ON [Inventory].id = [SaleDeliveryDetailDTO].idinventory
                                   LEFT OUTER JOIN [AA_Unit] [BaseUnit]
                                     ON [BaseUnit].id = saledeliverydetaildto.idbaseunit
                                   LEFT OUTER JOIN [AA_Partner] [ArapStrikeBalance.FirstPartner]
                                     ON [ArapStrikeBalance].idsecondpartner = [ArapStrikeBalance.FirstPartner].id
                            WHERE  {flagb} and {flagCustomerArapStrikeBalance} 
                                   and SaleDeliveryDetailDTO.saleOrderDetailId=[SaleOrderDetailDTO].id
                                   and ArapStrikeBalance.idfirstpartner=ArapStrikeBalance.idsecondpartner
                                   and [ArapStrikeBalance].idbusitype='2CF3FBDE-DD73-41B8-A0F9-58E144200476'
                            Union
                                  SELECT Sum(arapstrikebalancefirstdetaildto.origcurrentamount) AS amount
                            FROM   sa_saledelivery_b saledeliverydetaildto
                                   LEFT OUTER JOIN [ARAP_StrikeBalance_FirstDetail] [ArapStrikeBalanceFirstDetailDTO]
                                     ON saledeliverydetaildto.id = arapstrikebalancefirstdetaildto.voucherdetailid
                                   LEFT OUTER JOIN [ARAP_StrikeBalance] [ArapStrikeBalance]
                                     ON [ArapStrikeBalanceFirstDetailDTO].idarapstrikebalancedto = [ArapStrikeBalance].id
                                   LEFT OUTER JOIN [SA_SaleDelivery] [SA_SaleDeliveryDTO]
                                     ON [SA_SaleDeliveryDTO].id = [SaleDeliveryDetailDTO].idsaledeliverydto
                                   LEFT OUTER JOIN [AA_Inventory] [Inventory]
                                     ON [Inventory].id = [SaleDeliveryDetailDTO].idinventory
                                   LEFT OUTER JOIN [AA_Unit] [BaseUnit]
                                     ON [BaseUnit].id = saledeliverydetaildto.idbaseunit
                                   LEFT OUTER JOIN [AA_Partner] [ArapStrikeBalance.FirstPartner]
                                     ON [ArapStrikeBalance].idfirstpartner = [ArapStrikeBalance.FirstPartner].id
                            WHERE  {flagb} and {flagCustomerArapStrikeBalance} 
                                   and SaleDeliveryDetailDTO.saleOrderDetailId=[SaleOrderDetailDTO].id
                                   and ArapStrikeBalance.idfirstpartner=ArapStrikeBalance.idsecondpartner 
                                   and [ArapStrikeBalance].idbusitype='AC5C5D9E-FA21-4FFE-8DAB-4718E40E1E9B'
                            UNION 
                            SELECT Sum(arapstrikebalanceseconddetaildto.origcurrentamount) AS amount
                            FROM   sa_saledelivery_b saledeliverydetaildto
                                   LEFT OUTER JOIN [ARAP_StrikeBalance_SecondDetail] [ArapStrikeBalanceSecondDetailDTO]
                                     ON saledeliverydetaildto.id = arapstrikebalanceseconddetaildto.voucherdetailid
                                   LEFT OUTER JOIN [ARAP_StrikeBalance] [ArapStrikeBalance]
                                     ON [ArapStrikeBalanceSecondDetailDTO].idarapstrikebalancedto = [ArapStrikeBalance].id
                                   LEFT OUTER JOIN [SA_SaleDelivery] [SA_SaleDeliveryDTO]
                                     ON [SA_SaleDeliveryDTO].id = [SaleDeliveryDetailDTO].idsaledeliverydto
                                   LEFT OUTER JOIN [AA_Inventory] [Inventory]
                                     ON [Inventory].id = [SaleDeliveryDetailDTO].idinventory
                                   LEFT OUTER JOIN [AA_Unit] [BaseUnit]
                                     ON [BaseUnit].id = saledeliverydetaildto.idbaseunit
                                   LEFT OUTER JOIN [AA_Partner] [ArapStrikeBalance.FirstPartner]
                                     ON [ArapStrikeBalance].idsecondpartner = [ArapStrikeBalance.FirstPartner].id
                            WHERE  {flagb} and {flagCustomerArapStrikeBalance} 
                                   and SaleDeliveryDetailDTO.saleOrderDetailId=[SaleOrderDetailDTO].id
                                   and ArapStrikeBalance.idfirstpartner=ArapStrikeBalance.idsecondpartner
                                   and [ArapStrikeBalance].idbusitype='AC5C5D9E-FA21-4FFE-8DAB-4718E40E1E9B' 

        )
    as temp) as ARAPStrikeBalanceAmount";
            // In invoice mode, performs the same three-step table and key rename as
            // FormatForSalePay, in the same longest-first order.
            if (!this.IsAmountBySaleDelivery)
            {

                saleDeliveryAuth = saleDeliveryAuth.Replace("SA_SaleDelivery_b", "SA_SaleInvoice_b");
                saleDeliveryAuth = saleDeliveryAuth.Replace("SA_SaleDelivery", "SA_SaleInvoice");
                saleDeliveryAuth = saleDeliveryAuth.Replace("idSaleDeliveryDTO", "idSaleInvoiceDTO");

            }

            return saleDeliveryAuth;
        }
        #endregion

        #region 采购相关函数

        #region
        /// <summary>
        /// Fills the two placeholders {ARAPStrikeBalanceAmountPS} and {ARAPStrikeBalanceAmountIO}
        /// in the caller's SQL. One receives a strike-balance subquery and the other receives the
        /// literal 0, so the result always has exactly one live amount source.
        /// </summary>
        protected string FormatForPurchaseForARAPStrikeBalanceAmount(string str)
        {
            // The choice depends on the sales delivery option, not IsAmountByPurchaseArrival.
            if (!this.IsAmountBySaleDelivery)
            {
                str = str.Replace("{ARAPStrikeBalanceAmountPS}", "0");
                // The inserted subquery still contains {flagb} and
                // {flagCustomerArapStrikeBalance}. It also refers to PurchaseInvoice.id, an alias
                // the caller's surrounding SQL has to supply.
                str = str.Replace("{ARAPStrikeBalanceAmountIO}", @"(       
                      select sum(ARAPStrikeBalanceSecondDetailDTO.OrigCurrentAmount) 
                      from PU_PurchaseInvoice_b PurchaseArrivalDetailDTO
                      LEFT OUTER JOIN [ARAP_StrikeBalance_firstDetail] ARAPStrikeBalanceSecondDetailDTO ON PurchaseArrivalDetailDTO.id=ARAPStrikeBalanceSecondDetailDTO.VoucherDetailId
                      LEFT OUTER JOIN [ARAP_StrikeBalance] [ArapStrikeBalance] on ARAPStrikeBalanceSecondDetailDTO.idArapStrikeBalanceDTO=[ArapStrikeBalance].id
                      LEFT OUTER JOIN [PU_PurchaseInvoice] [PUDTO] ON PUDTO.id=PurchaseArrivalDetailDTO.idPurchaseInvoiceDTO
                      LEFT OUTER JOIN [AA_Inventory] [Inventory] ON [Inventory].id=[PurchaseArrivalDetailDTO].idInventory
                      LEFT OUTER JOIN [AA_Unit] [BaseUnit] ON [BaseUnit].id=PurchaseArrivalDetailDTO.idBaseUnit
                      LEFT OUTER JOIN [AA_Partner] [ArapStrikeBalance.SecondPartner] on [ArapStrikeBalance].idsecondpartner=[ArapStrikeBalance.secondPartner].id  where 
                    {flagb} and PurchaseArrivalDetailDTO.saleorderid =ARAPStrikeBalanceSecondDetailDTO.saleorderid   and {flagCustomerArapStrikeBalance}
                    and  PurchaseInvoice.id = ARAPStrikeBalanceSecondDetailDTO.voucherID
                        )");


            }
            else
            {
                // In delivery mode, the arrival-based subquery fills the PS slot. It also refers
                // to the outer alias PurchaseArrival and keeps only strike balances whose first
                // and second partners are equal.
                str = str.Replace("{ARAPStrikeBalanceAmountPS}", @"(
                            select sum(ARAPStrikeBalanceSecondDetailDTO.OrigCurrentAmount) from PU_PurchaseArrival_B PurchaseArrivalDetailDTO
                              LEFT OUTER JOIN [ARAP_StrikeBalance_firstDetail] ARAPStrikeBalanceSecondDetailDTO ON PurchaseArrivalDetailDTO.id=ARAPStrikeBalanceSecondDetailDTO.VoucherDetailId
                             LEFT OUTER JOIN [ARAP_StrikeBalance] [ArapStrikeBalance] on ARAPStrikeBalanceSecondDetailDTO.idArapStrikeBalanceDTO=[ArapStrikeBalance].id

                             LEFT OUTER JOIN [PU_PurchaseArrival] [PUDTO] ON [PUDTO].id=PurchaseArrivalDetailDTO.idPurchaseArrivalDTO

                             LEFT OUTER JOIN [AA_Inventory] [Inventory] ON [Inventory].id=[PurchaseArrivalDetailDTO].idInventory
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] ON [BaseUnit].id=PurchaseArrivalDetailDTO.idBaseUnit
                             LEFT OUTER JOIN [AA_Partner] [ArapStrikeBalance.SecondPartner] on [ArapStrikeBalance].idsecondpartner=[ArapStrikeBalance.secondPartner].id  
                            where {flagb} and PurchaseArrivalDetailDTO.saleorderid =ARAPStrikeBalanceSecondDetailDTO.saleorderid  and {flagCustomerArapStrikeBalance}              
                            and  PurchaseArrival.id = ARAPStrikeBalanceSecondDetailDTO.voucherID
                            and [ArapStrikeBalance].idfirstpartner=[ArapStrikeBalance].idsecondpartner
                                                )");
                // The IO slot becomes 0, so an expression like
                // "{ARAPStrikeBalanceAmountPS}+{ARAPStrikeBalanceAmountIO}" ends up as
                // "(subquery)+0".
                str = str.Replace("{ARAPStrikeBalanceAmountIO}", "0");

            }
            return str;
        }
        #endregion


        /// <summary>
        /// In invoice mode, rewrites arrival tables and keys in the caller's SQL to their purchase
        /// invoice equivalents, ignoring case. In delivery mode the string is returned unchanged.
        /// </summary>
        protected string FormatForPurchaseSettle(string str)
        {
            if (!this.IsAmountBySaleDelivery)
            {
                // The SourceRelation name is rewritten first, while it still contains the full
                // arrival name. The generic "PU_PurchaseArrival" pattern on the next line would
                // otherwise change only its prefix.
                str = Regex.Replace(str, "PU_PurchaseArrival_SourceRelation", "PU_PurchaseInvoice_SourceRelation", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "PU_PurchaseArrival", "PU_PurchaseInvoice", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "PU_PurchaseArrival_b", "PU_PurchaseInvoice_b", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "idPurchaseArrivalDetailDTO", "idPurchaseInvoiceDetailDTO", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "idPurchaseArrivalDTO", "idPurchaseInvoiceDTO", RegexOptions.IgnoreCase);
                str = Regex.Replace(str, "PU_PurchaseArrival_trace", "PU_PurchaseInvoice_trace", RegexOptions.IgnoreCase);
            }
            return str;
        }

        #endregion

        /// <summary>
        /// Looks up a web global resource through System.Web.HttpContext, so it depends on the
        /// ASP.NET resource setup of the hosting application.
        /// </summary>
        protected string GetGlobalResourceText(string module, string name)
        {
            return System.Web.HttpContext.GetGlobalResourceObject(module, name).ToString();
        }
        /// <summary>
        /// Builds the voucher-state filter for one voucher header alias. If the voucher type needs
        /// no audit, it returns an empty string, which the caller must handle before joining it
        /// with AND.
        /// </summary>
        protected virtual string GetUnAuditWhereString(VoucherTypeDTO voucherType, string voucherHeader, Dictionary<string, object> queryParameters)
        {
            Ufida.T.SA.Interface.ISaleOptionService optionService = ServiceFactory.getService(typeof(Ufida.T.SA.Interface.ISaleOptionService)) as Ufida.T.SA.Interface.ISaleOptionService;
            // A new service instance is resolved on each call instead of reusing the
            // saleOptionService field.
            if (optionService.NeedAudit(voucherType))
            {
                // The ContainsUnAudit key only needs to exist; its value is ignored. With header
                // "SO", this returns "(SO.VoucherState='<effective>' OR
                // SO.VoucherState='<unaudit>' OR SO.VoucherState='<closed>') ".
                if (queryParameters.ContainsKey("ContainsUnAudit"))
                    return "(" + voucherHeader + ".VoucherState='" + VoucherState.Effective.Id + "' OR " + voucherHeader + ".VoucherState='" + VoucherState.Unaudit.Id + "' OR " + voucherHeader + ".VoucherState='" + VoucherState.Closed.Id + "') ";
                return "(" + voucherHeader + ".VoucherState='" + VoucherState.Effective.Id + "' OR " + voucherHeader + ".VoucherState='" + VoucherState.Closed.Id + "') ";

            }
            // An empty result means the audit state of vouchers of this type is not filtered at
            // all.
            return "";
        }
        /// <summary>
        /// Limits trace rows to the sale order details picked by the tree node and filters,
        /// matching on [Trace].SourceVoucherDetailId. The subselect is built with no tabName.
        /// </summary>
        protected virtual string GetSaleOrderInWhereString(Dictionary<string, object> queryParameters)
        {
            string saleOrderDetailIdSql = this.GetSaleOrderDetailIdSql(queryParameters, "");
            return "[Trace].SourceVoucherDetailId IN (" + saleOrderDetailIdSql + ")";
        }

        /// <summary>
        /// Same filter as GetSaleOrderInWhereString, but on the saleOrderDetailId column of the
        /// Trace alias.
        /// </summary>
        protected virtual string GetSaleOrderInWhereStringForRD(Dictionary<string, object> queryParameters)
        {
            string saleOrderDetailIdSql = this.GetSaleOrderDetailIdSql(queryParameters, "");
            return "Trace.saleOrderDetailId IN (" + saleOrderDetailIdSql + ")";
        }

        /// <summary>
        /// Same filter, applied to manufacture order details through their saleOrderDetailId.
        /// </summary>
        protected virtual string GetSaleOrderInWhereStringForMP(Dictionary<string, object> queryParameters)
        {
            string saleOrderDetailIdSql = this.GetSaleOrderDetailIdSql(queryParameters, "");
            return "ManufactureOrderDetailDTO.saleOrderDetailId IN (" + saleOrderDetailIdSql + ")";
        }
        //增加采购使用
        protected virtual string GetSaleOrderInWhereStringForPu(Dictionary<string, object> queryParameters, string tabName)
        {
            // Passes tabName on, so for SaleOrder and SaleOrderDetailDTO nodes the subselect also
            // ties [SaleOrder].idcustomer to that expression.
            string saleOrderDetailIdSql = this.GetSaleOrderDetailIdSql(queryParameters, tabName);
            return "[Trace].SourceVoucherDetailId IN (" + saleOrderDetailIdSql + ")";
        }
        //查询采购付款单
        protected virtual string GetSaleOrderInWhereStringForPayment(Dictionary<string, object> queryParameters, string tabName)
        {
            // Same as GetSaleOrderInWhereStringForPu, but it filters purchase invoice details by
            // their saleOrderDetailId.
            string saleOrderDetailIdSql = this.GetSaleOrderDetailIdSql(queryParameters, tabName);
            return "PurchaseInvoiceDetaildto.saleOrderDetailId IN (" + saleOrderDetailIdSql + ")";
        }

        /// <summary>
        /// Returns true when the current session user has been granted fieldCode within
        /// businessCode by the field authority service.
        /// </summary>
        protected bool IsHaveFieldAuth(string businessCode, string fieldCode)
        {
            IFieldAuthService fas = ServiceFactory.getService(typeof(IFieldAuthService)) as IFieldAuthService;
            UserSession us = SessionManager.getSession();
            UserInfo ui = (UserInfo)us["userInfo"];
            // Requires a session holding a "userInfo" entry. The cast fails if that entry is a
            // different type.
            string[] fieldCodes = fas.GetFieldAuth(ui.UserID, businessCode);
            foreach (string tmpFieldCode in fieldCodes)
            {
                // The comparison trims both sides and ignores case, so " Price" matches "price".
                // It stops at the first match, and an empty grant list returns false.
                if (tmpFieldCode.Trim().ToLower() == fieldCode.Trim().ToLower())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Doubles every single quote so the value fits inside a quoted SQL literal. For example,
        /// O'Neil becomes O''Neil. A null value turns into an empty string through
        /// Convert.ToString.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Returns a complete SELECT of SaleOrderDetailDTO.ID, meant for use inside an IN (...)
        /// list. Conditions are gathered as OQL, joined with AND, and translated by DTOPersister
        /// into field, table and where clauses.
        /// </summary>
        protected string GetSaleOrderDetailIdSql(Dictionary<string, object> queryParameters, string tabName)
        {

            UserSession us = SessionManager.getSession();
            UserInfo ui = (UserInfo)us["userInfo"];

            String whereClause = String.Empty;
            String fieldClause = String.Empty;
            String tableClause = String.Empty;
            string selectFieldNames = "SaleOrderDetailDTO.ID";

            List<string> whereClauses = new List<string>();

            // TreeNodeType, TreeWhereOql and IsLaborCost must all be in the dictionary, and ID
            // must be there for non-root nodes. A missing key throws from the dictionary indexer.
            string nodeType = queryParameters["TreeNodeType"].ToString();

            #region 处理树形查询
            // The node type sets the scope. Root adds nothing, Customer filters by customer id,
            // and SaleOrder or SaleOrderDetailDTO filter by that voucher or line. Any other value
            // adds no node condition.
            switch (nodeType)
            {
                case "Root":
                    break;
                case "Customer":
                    whereClauses.Add("SaleOrder.idCustomer='" + SqlText(queryParameters["ID"]) + "'");
                    break;
                case "SaleOrder":
                    if (string.IsNullOrEmpty(tabName))
                    {
                        whereClauses.Add("SaleOrder.ID='" + SqlText(queryParameters["ID"]) + "'");
                    }
                    else
                    {
                        // tabName is appended unquoted, so it is compared with idcustomer as a
                        // column expression from the enclosing query, not as a literal.
                        whereClauses.Add("SaleOrder.ID='" + SqlText(queryParameters["ID"]) + "'" + "and [SaleOrder].idcustomer= " + tabName);

                    }
                    break;
                case "SaleOrderDetailDTO":
                    if (string.IsNullOrEmpty(tabName))
                    {
                        whereClauses.Add("SaleOrderDetailDTO.id='" + SqlText(queryParameters["ID"]) + "'");
                    }
                    else
                    {

                        whereClauses.Add("SaleOrderDetailDTO.id='" + SqlText(queryParameters["ID"]) + "'" + "and [SaleOrder].idcustomer= " + tabName);
                    }
                    break;
            }

            // The caller's tree filter is always included as-is, without SqlText escaping.
            whereClauses.Add(queryParameters["TreeWhereOql"].ToString());

            // Closed orders are dropped unless the ContainsClose key is present; its value is
            // never read.
            if (!queryParameters.ContainsKey("ContainsClose"))
                whereClauses.Add("SaleOrder.VoucherState<>'" + VoucherState.Closed.Id + "'");


            // Unaudited sale orders are always excluded, regardless of any parameter.
            whereClauses.Add("SaleOrder.VoucherState<>'" + VoucherState.Unaudit.Id + "'");

            // "02" keeps only non-labor-cost inventory and "03" keeps only labor-cost inventory.
            // Any other value, including null, which becomes an empty string, adds no inventory
            // filter.
            if (Convert.ToString(queryParameters["IsLaborCost"]) == "02")
                whereClauses.Add("Inventory.IsLaborCost=0");
            else if (Convert.ToString(queryParameters["IsLaborCost"]) == "03")
                whereClauses.Add("Inventory.IsLaborCost=1");

            #endregion
            #region 过滤权限
            // The sales report permission condition is always ANDed in, so users only see order
            // details they are allowed to see.
            whereClauses.Add(SaleReportAuthHelper.GetSaleOrderDetailAuth());
            #endregion
            // For example, a Customer node with id C1, TreeWhereOql "1=1" and no ContainsClose
            // gives "SaleOrder.idCustomer='C1' AND 1=1 AND SaleOrder.VoucherState<>'<closed>' AND
            // SaleOrder.VoucherState<>'<unaudit>' AND <auth>".
            string whereOql = string.Join(" AND ", whereClauses.ToArray());

            // The persister fills the three clause strings through ref parameters, taking the
            // joins needed for the aliases used in whereOql from SaleOrderDetailDTO.
            DTOPersister.GetDeepSearchSql(new SaleOrderDetailDTO(), selectFieldNames, whereOql, ref fieldClause, ref tableClause, ref whereClause);

            // The pieces are concatenated directly with no added separator, so each clause must
            // bring its own leading keyword and spacing.
            string tmpSql = fieldClause + tableClause + whereClause;

            return tmpSql;
        }


        /// <summary>
        /// Builds the same OQL conditions as GetSaleOrderDetailIdSql, then keeps the generated
        /// field and where clauses while using only the sale order table as the FROM clause.
        /// </summary>
        protected string GetSaleOrderSql(Dictionary<string, object> queryParameters, string tabName)
        {

            UserSession us = SessionManager.getSession();
            UserInfo ui = (UserInfo)us["userInfo"];

            String whereClause = String.Empty;
            String fieldClause = String.Empty;
            String tableClause = String.Empty;
            string selectFieldNames = "SaleOrderDetailDTO.ID";

            List<string> whereClauses = new List<string>();

            string nodeType = queryParameters["TreeNodeType"].ToString();

            #region 处理树形查询
            switch (nodeType)
            {
                case "Root":
                    break;
                case "Customer":
                    whereClauses.Add("SaleOrder.idCustomer='" + SqlText(queryParameters["ID"]) + "'");
                    break;
                case "SaleOrder":
                    if (string.IsNullOrEmpty(tabName))
                    {
                        whereClauses.Add("SaleOrder.ID='" + SqlText(queryParameters["ID"]) + "'");
                    }
                    else
                    {
                        whereClauses.Add("SaleOrder.ID='" + SqlText(queryParameters["ID"]) + "' and [SaleOrder].idcustomer= " + tabName);

                    }
                    break;
                case "SaleOrderDetailDTO":
                    if (string.IsNullOrEmpty(tabName))
                    {
                        whereClauses.Add("SaleOrderDetailDTO.ID='" + SqlText(queryParameters["ID"]) + "'");
                    }
                    else
                    {

                        whereClauses.Add("SaleOrderDetailDTO.id='" + SqlText(queryParameters["ID"]) + "'" + "and [SaleOrder].idcustomer= " + tabName);
                    }
                    break;
            }

            whereClauses.Add(queryParameters["TreeWhereOql"].ToString());

            if (!queryParameters.ContainsKey("ContainsClose"))
                whereClauses.Add("SaleOrder.VoucherState<>'" + VoucherState.Closed.Id + "'");


            whereClauses.Add("SaleOrder.VoucherState<>'" + VoucherState.Unaudit.Id + "'");

            if (Convert.ToString(queryParameters["IsLaborCost"]) == "02")
                whereClauses.Add("Inventory.IsLaborCost=0");
            else if (Convert.ToString(queryParameters["IsLaborCost"]) == "03")
                whereClauses.Add("Inventory.IsLaborCost=1");

            #endregion
            #region 过滤权限
            whereClauses.Add(SaleReportAuthHelper.GetSaleOrderDetailAuth());
            #endregion
            string whereOql = string.Join(" AND ", whereClauses.ToArray());

            // This also produces the table clause, but only fieldClause and whereClause are used
            // afterwards.
            DTOPersister.GetDeepSearchSql(new SaleOrderDetailDTO(), selectFieldNames, whereOql, ref fieldClause, ref tableClause, ref whereClause);

            // Replaces the generated joins with the sale order table alone. Any detail or
            // inventory alias used in the where clause must therefore be available from the
            // enclosing query.
            tableClause = " from [SA_SaleOrder] [SaleOrder] ";

            // The result has the same shape as GetSaleOrderDetailIdSql output: a field list, then
            // FROM [SA_SaleOrder] [SaleOrder], then the translated where clause.
            string tmpSql = fieldClause + tableClause + whereClause;

            return tmpSql;
        }

    }
}
