/*
 * Builds a report table of purchase arrival lines traced back to sale orders. Query runs two
 * passes through one SQL builder and appends the second pass's rows to the first. The first pass
 * covers arrivals dated on or after the sale system's start-of-use date and takes its field list
 * from GetSelectFields1. The second covers earlier arrivals and uses the inherited
 * GetSelectFields. Each pass sets the inherited voucherType and menuCode fields before building
 * its field list, because the field list reads them. FindDetailTable turns each field list and
 * filter into a three-way UNION over the trace, source-relation and detail tables and runs it
 * through a DB session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.SA.Interface;
using Ufida.T.SA.DTO;
using Ufida.T.PU.Interface;
using Ufida.T.EAP.Domains;

namespace Ufida.T.SA.Report.Service
{
    public class SaleOrderTracePurchaseArrivalQuery : SaleOrderTracePurchaseQuery
    {
        /// <summary>
        /// 采购到货单服务
        /// </summary>
        private IPurchaseArrival purchaseArrivalService = ServiceFactory.getService(typeof(IPurchaseArrival)) as IPurchaseArrival;
        /// <summary>
        /// 销售选项服务
        /// </summary>
        private ISaleOptionService saleOptionService = ServiceFactory.getService(typeof(ISaleOptionService)) as ISaleOptionService;

        /// <summary>
        /// Start-of-use date as a "yyyy-MM-dd HH:mm:ss" string, spliced into SQL as a quoted
        /// literal to split arrivals between the two passes; every read calls the option service
        /// again.
        /// </summary>
        private string SystemInuseDate
        {
            get
            {
                return saleOptionService.GetSystemInuseDate().ToString("yyyy-MM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// 查询到货,结果是数据表
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            // Each pass overwrites voucherType and menuCode itself, and the instance keeps the
            // second pass's values afterwards. The first table's schema is the result's schema,
            // and ImportRow copies each later row into it by column name, so a column the first
            // pass lacks is not carried over.
            DataTable dtPurchaseArrival = QueryPurchaseArrival(queryParameters);
            DataTable dtOrigPurchaseArrival = QueryOrigPurchaseArrival(queryParameters);
            for (int i = 0; i < dtOrigPurchaseArrival.Rows.Count; i++)
                dtPurchaseArrival.ImportRow(dtOrigPurchaseArrival.Rows[i]);
            return dtPurchaseArrival;
        }

        /// <summary>
        /// Sets the inherited alias names that GetSelectFields1 rewrites into and that the
        /// header-qualified filters use; voucherType and menuCode are left to each query pass.
        /// </summary>
        public SaleOrderTracePurchaseArrivalQuery()
        {
            headerRoleName = "PurchaseArrival";
            detailDTOName = "PurchaseArrivalDetailDTO";            
        }

        /// <summary>
        /// Starts from a column template written with PurchaseOrder aliases and rewrites it by
        /// plain text replacement driven by the inherited fields. The detail name is replaced
        /// before the header name. With the constructor's values, "PurchaseOrderDetailDTO.ID" first
        /// becomes "PurchaseArrivalDetailDTO.ID", and "[PurchaseOrder.Partner].Code" then becomes
        /// "[PurchaseArrival.Partner].Code". A null or empty field leaves its text unchanged, but
        /// menuCode is always substituted.
        /// </summary>
        protected virtual string GetSelectFields1()
        {
            // The localized label first fills the VoucherType placeholder and is later matched as
            // plain text so voucherType can replace it.
            string strPurchaseOrder = base.GetGlobalResourceText("SA", "ClientTip_PurchaseOrder");
            string[] fifteenSelectFields = {
                           "PurchaseOrderDetailDTO.ID as VoucherDetailID",           //采购单子表ID
						   "PurchaseOrder.ID as VoucherID",           //采购单主表ID
                           "MenuCode='{menuCode}'",
						   "VoucherType='{strPurchaseOrder}'",          //单据类型
						   "CAST(PurchaseOrder.VoucherDate as nvarchar(10)) as VoucherDate",       //采购订单单据日期
						   "PurchaseOrder.Code as Code",                        //采购订单单据编号
						   "[PurchaseOrder.Partner].Code as PartnerCode",               //客户编码
						   "[PurchaseOrder.Partner].Name as PartnerName",               //客户名称
						   "[PurchaseOrder.Partner].priuserdefnvc1 as PartnerPriuserdefnvc1",
						   "[PurchaseOrder.Partner].priuserdefdecm1 as PartnerPriuserdefdecm1",
						   "[PurchaseOrder.Partner].priuserdefnvc2 as PartnerPriuserdefnvc2",
						   "[PurchaseOrder.Partner].priuserdefdecm2 as PartnerPriuserdefdecm2",
						   "[PurchaseOrder.Partner].priuserdefnvc3 as PartnerPriuserdefnvc3",
						   "[PurchaseOrder.Partner].priuserdefdecm3 as PartnerPriuserdefdecm3",
						   "[PurchaseOrder.Partner].priuserdefnvc4 as PartnerPriuserdefnvc4",
						   "[PurchaseOrder.Partner].priuserdefdecm4 as PartnerPriuserdefdecm4",
						   "[PurchaseOrder.Partner].priuserdefnvc5 as PartnerPriuserdefnvc5",
						   "[PurchaseOrder.Partner].priuserdefdecm5 as PartnerPriuserdefdecm5",
						   "[PurchaseOrder.MarketingOrgan].Code as marketingOrganCode",             //销售部门编号
						   "[PurchaseOrder.MarketingOrgan].Name as marketingOrganName",             //销售部门
						   "[PurchaseOrder.Partner.CustomerType].Name as CustomerType",                   //客户分类
						   "Inventory.id as IdInventory",                    //物料编码id
						   "Inventory.Code as InventoryCode",                    //物料编码code
						   "Inventory.Name as InventoryName",                    //物料编码名称
						   "Inventory.Specification as InventorySpecification",                    //物料编码规格
						   "PurchaseOrderDetailDTO.freeItem0 as FreeItem0",
						   "PurchaseOrderDetailDTO.freeItem1 as FreeItem1",
						   "PurchaseOrderDetailDTO.freeItem2 as FreeItem2",
						   "PurchaseOrderDetailDTO.freeItem3 as FreeItem3",
						   "PurchaseOrderDetailDTO.freeItem4 as FreeItem4",
						   "PurchaseOrderDetailDTO.freeItem5 as FreeItem5",
						   "PurchaseOrderDetailDTO.freeItem6 as FreeItem6",
						   "PurchaseOrderDetailDTO.freeItem7 as FreeItem7",
						   "PurchaseOrderDetailDTO.freeItem8 as FreeItem8",
						   "PurchaseOrderDetailDTO.freeItem9 as FreeItem9",
						   "Inventory.priuserdefnvc1 as InventoryPriuserdefnvc1",
						   "Inventory.priuserdefdecm1 as InventoryPriuserdefdecm1",
						   "Inventory.priuserdefnvc2 as InventoryPriuserdefnvc2",
						   "Inventory.priuserdefdecm2 as InventoryPriuserdefdecm2",
						   "Inventory.priuserdefnvc3 as InventoryPriuserdefnvc3",
						   "Inventory.priuserdefdecm3 as InventoryPriuserdefdecm3",
						   "Inventory.priuserdefnvc4 as InventoryPriuserdefnvc4",
						   "Inventory.priuserdefdecm4 as InventoryPriuserdefdecm4",
						   "Inventory.priuserdefnvc5 as InventoryPriuserdefnvc5",
						   "Inventory.priuserdefdecm5 as InventoryPriuserdefdecm5",
						   "BaseUnit.Name as UnitName",                         //计量单位名称
						   "isnull(PurchaseOrderDetailDTO.BaseQuantity,0) as Quantity",    //数量
						   "isnull(PurchaseOrderDetailDTO.OrigTaxAmount,0) as Amount"       //金额
					};
            string fifteenSelectFieldsString = string.Join(",", fifteenSelectFields);
            fifteenSelectFieldsString = fifteenSelectFieldsString.Replace("{strPurchaseOrder}", strPurchaseOrder);
            if (!string.IsNullOrEmpty(detailDTOName))
            {
                fifteenSelectFieldsString = fifteenSelectFieldsString.Replace("PurchaseOrderDetailDTO", detailDTOName);
                if (detailDTOName == "PurchaseArrivalDetailDTO")
                {
                    fifteenSelectFieldsString = fifteenSelectFieldsString.Replace("PurchaseOrderDetailDTO.TaxAmount", "PurchaseOrderDetailDTO.OrigTaxAmount");
                }
            }
            // Every remaining "PurchaseOrder" text, including inside bracketed aliases such as
            // [PurchaseOrder.MarketingOrgan], becomes the header alias; the result has to match
            // the aliases FindDetailTable declares in its joins.
            if (!string.IsNullOrEmpty(headerRoleName))
                fifteenSelectFieldsString = fifteenSelectFieldsString.Replace("PurchaseOrder", headerRoleName);
            // Swaps the inserted localized label for the calling pass's voucher type name, so the
            // VoucherType column shows which pass a row came from.
            if (!string.IsNullOrEmpty(voucherType))
                fifteenSelectFieldsString = fifteenSelectFieldsString.Replace(strPurchaseOrder, voucherType);
            // Only the ".Partner" segment is swapped, which renames the partner aliases and the
            // CustomerType path together.
            if (!string.IsNullOrEmpty(customerRoleName))
                fifteenSelectFieldsString = fifteenSelectFieldsString.Replace(".Partner", "." + customerRoleName);
            if (!string.IsNullOrEmpty(origTaxAmountName))
                fifteenSelectFieldsString = fifteenSelectFieldsString.Replace("OrigTaxAmount", origTaxAmountName);
            fifteenSelectFieldsString = fifteenSelectFieldsString.Replace("{menuCode}", menuCode);
            return fifteenSelectFieldsString;
        }

        private DataTable QueryPurchaseArrival(Dictionary<string, object> queryParameters)
        {
            // Must come before GetSelectFields1, which reads both fields when filling the
            // VoucherType and MenuCode columns.
            voucherType = VoucherType.PurchaseArrival.Name;
            menuCode = "PU03";
            List<string> whereList = new List<string>();
            // The sale order filter always leads the AND list; the unaudit filter is added only
            // when non-empty, so no empty condition is joined in.
            string saleOrderWhere = GetSaleOrderInWhereStringForPu(queryParameters, "");
            whereList.Add(saleOrderWhere);
            string unAuditWhere = GetUnAuditWhereString(VoucherType.PurchaseArrival, headerRoleName, queryParameters);
            if (!string.IsNullOrEmpty(unAuditWhere))
                whereList.Add(unAuditWhere);
            // Greater-or-equal here and strict less-than in the second pass, both on the same date
            // string, so each arrival falls into exactly one pass.
            whereList.Add(headerRoleName + ".VoucherDate>='" + SystemInuseDate + "'");//非初始化到货单，需加此过滤条件。202635
            StringBuilder selectFields = new StringBuilder();
            selectFields.Append(GetSelectFields1());
            IPurchaseOption iPurchaseOption = ServiceFactory.getService(typeof(IPurchaseOption)) as IPurchaseOption;
            // When the option is off, all three amount columns are zero. When it is on,
            // CancelOrigAmount is the settled amount and NotCancelOrigAmount is the remainder. For
            // example, origTaxAmount 100 and origSettleAmount 30 give 30 and 70, and a null settle
            // amount gives 0 and 100.
            bool purchaseArrivalIsAmount = ((IPurchaseOption)iPurchaseOption).IsAmountByPurchaseArrival();
            if (purchaseArrivalIsAmount == false)
            {
                selectFields.Append(",0.00 as OrigAllowances");
                selectFields.Append(",0.00 as CancelOrigAmount");//取消原币金额
                selectFields.Append(",0.00 as NotCancelOrigAmount ");//未取消原币金额
            }
            else
            {
                selectFields.Append(",0.00 as OrigAllowances");
                selectFields.Append(",isnull(PurchaseArrivalDetailDTO.origSettleAmount,0) as CancelOrigAmount");//取消原币金额
                selectFields.Append(",isnull(PurchaseArrivalDetailDTO.origTaxAmount,0) - isnull(PurchaseArrivalDetailDTO.origSettleAmount,0) as NotCancelOrigAmount");//未取消原币金额
            }

            DataTable dt = FindDetailTable(selectFields.ToString(), string.Join(" AND ", whereList.ToArray()));
            return dt;
        }

        private DataTable QueryOrigPurchaseArrival(Dictionary<string, object> queryParameters)
        {
            // Same filters as the first pass, but with the other voucher type and menu code and
            // the inherited field list.
            voucherType = VoucherType.OrigPurchaseArrival.Name;
            menuCode = "SYS0923";
            List<string> whereList = new List<string>();
            string saleOrderWhere = GetSaleOrderInWhereStringForPu(queryParameters, "");
            whereList.Add(saleOrderWhere);
            string unAuditWhere = GetUnAuditWhereString(VoucherType.OrigPurchaseArrival, headerRoleName, queryParameters);
            if (!string.IsNullOrEmpty(unAuditWhere))
                whereList.Add(unAuditWhere);
            whereList.Add(headerRoleName + ".VoucherDate<'" + SystemInuseDate + "'");//为兼容原到货单的查询，需加此过滤条件。202635
            StringBuilder selectFields = new StringBuilder();
            selectFields.Append(GetSelectFields());
            selectFields.Replace("PurchaseOrderDetailDTO.TaxAmount", "PurchaseOrderDetailDTO.OrigTaxAmount");
            selectFields.Append(",0.00 as OrigAllowances");
            // Here the amount columns are filled whatever the purchase option says, and the settle
            // amount is not wrapped in isnull, so a null settle amount stays null in
            // CancelOrigAmount.
            selectFields.Append(",PurchaseArrivalDetailDTO.origSettleAmount as CancelOrigAmount");//取消原币金额
            selectFields.Append(",case when PurchaseArrivalDetailDTO.origSettleAmount=null then null else PurchaseArrivalDetailDTO.origTaxAmount - isnull(PurchaseArrivalDetailDTO.origSettleAmount,0) end as NotCancelOrigAmount");//未取消原币金额
            DataTable dt = FindDetailTable(selectFields.ToString(), string.Join(" AND ", whereList.ToArray()));
            return dt;
        }

        /// <summary>
        /// Builds three SELECT DISTINCT branches with the same column list and combines them with
        /// UNION, which also drops rows repeated across branches. The first two read the current
        /// trace table and the source-relation table, each aliased [Trace] by the leading text of
        /// joinSQL. The third reads the arrival detail table directly as
        /// [PurchaseArrivalDetailDTO].
        /// </summary>
        private DataTable FindDetailTable(string selectFields, string whereOql)
        {
            string purchaseArrivalTraceTableName = "[Pu_purchaseArrival_Trace] ";
            string origPurchaseArrivalTraceTableName = "[PU_PurchaseArrival_SourceRelation] "; //source relation for orig purchase arrival
            string origPurchaseArrivalBTableName = "PU_PurchaseArrival_b "; //sourceDetailB for orig purchase arrival
            string origPurchaseArrivalJoinSQL = "[PurchaseArrivalDetailDTO] \r\n "
            + "                             LEFT OUTER JOIN [PU_PurchaseArrival] [PurchaseArrival] on [PurchaseArrival].id = [PurchaseArrivalDetailDTO].idPurchaseArrivalDTO\r\n "
            + "                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [Inventory].id = [PurchaseArrivalDetailDTO].idinventory\r\n "
            + "                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [BaseUnit].id = [PurchaseArrivalDetailDTO].idbaseunit\r\n "
            + "                             LEFT OUTER JOIN [AA_Partner] [PurchaseArrival.Partner] on [PurchaseArrival.Partner].id = [PurchaseArrival].idpartner\r\n "
            + "                             LEFT OUTER JOIN  [AA_MarketingOrgan] [PurchaseArrival.MarketingOrgan] on [PurchaseArrival.MarketingOrgan].id =[PurchaseArrival].idmarketingOrgan\r\n "
            + "                             LEFT OUTER JOIN  [eap_EnumItem] [PurchaseArrival.Partner.CustomerType] on [PurchaseArrival.Partner.CustomerType].id =[PurchaseArrival.Partner].CustomerType ";

            // Shared by the first two branches. All joins hang off the detail row the trace points
            // to and are left joins, so a missing header, partner or unit yields nulls instead of
            // dropping the line.
            string joinSQL =
							 "[Trace] \r\n "
                             + "                             LEFT OUTER JOIN [PU_PurchaseArrival_b] [PurchaseArrivalDetailDTO] on [PurchaseArrivalDetailDTO].id=[Trace].idpurchaseArrivalDetailDTO\r\n "
                             + "                             LEFT OUTER JOIN [PU_PurchaseArrival] [PurchaseArrival] on [PurchaseArrival].id = [PurchaseArrivalDetailDTO].idPurchaseArrivalDTO\r\n "
                             + "                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [Inventory].id = [PurchaseArrivalDetailDTO].idinventory\r\n "
                             + "                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [BaseUnit].id = [PurchaseArrivalDetailDTO].idbaseunit\r\n "
                             + "                             LEFT OUTER JOIN [AA_Partner] [PurchaseArrival.Partner] on [PurchaseArrival.Partner].id = [PurchaseArrival].idpartner\r\n "
                             + "                             LEFT OUTER JOIN  [AA_MarketingOrgan] [PurchaseArrival.MarketingOrgan] on [PurchaseArrival.MarketingOrgan].id =[PurchaseArrival].idmarketingOrgan\r\n "
                             + "                             LEFT OUTER JOIN  [eap_EnumItem] [PurchaseArrival.Partner.CustomerType] on [PurchaseArrival.Partner.CustomerType].id =[PurchaseArrival.Partner].CustomerType ";
            string strSelect = "select distinct " + selectFields + " from " + purchaseArrivalTraceTableName + joinSQL;
            string strUnion1 = " union select distinct " + selectFields + " from " + origPurchaseArrivalTraceTableName + joinSQL;
            string strUnion2 = " union select distinct " + selectFields + " from " + origPurchaseArrivalBTableName + origPurchaseArrivalJoinSQL;
            // With an empty filter only the first branch runs; the UNION branches are appended
            // only when there is a condition.
            if (whereOql != string.Empty)
            {
                strSelect = strSelect + " where " + whereOql;
                strUnion1 = strUnion1 + " where " + whereOql;
                // The detail-table branch has no [Trace] alias, so the sale order link is
                // rewritten to the detail row's own saleOrderDetailId. Only this exact text is
                // rewritten, so the filter may not refer to [Trace] in any other way.
                strUnion2 = strUnion2 + " where " + whereOql.Replace("[Trace].SourceVoucherDetailId", "[PurchaseArrivalDetailDTO].saleOrderDetailId");
                strSelect += strUnion1;
                strSelect += strUnion2;
            }
            DBSession dbSession = DBSessionFactory.getDBSession();
            DataTable dt = dbSession.findDataTable(strSelect);
            return dt;
        }
    }
}
