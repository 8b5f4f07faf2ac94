/*
 * Lists the detail lines of the selected sale orders themselves as rows for the trace report.
 * Query adds zero settlement columns and the customer and inventory ids to the inherited select
 * list. It hands FindDetailTable a filter from GetSaleOrderInWhereString. FindDetailTable runs one
 * select over the order detail table joined to the unit, header, customer, inventory, project,
 * marketing organ and customer type tables.
 */
using Ufida.T.SA.DTO;
using Ufida.T.SA.Interface;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop;
using Ufida.T.SA.BE;

namespace Ufida.T.SA.Report.Service
{
    public class SaleOrderTraceSaleOrderQuery : SaleOrderTraceSaleQuery
    {
        /// <summary>
        /// Only the voucher type name and menu code are set; no header or detail alias fields are
        /// set.
        /// </summary>
        public SaleOrderTraceSaleOrderQuery()
        {
            voucherType = VoucherType.SaleOrder.Name;
            menuCode = "SA03";
        }

        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            //执行多次会导致,新建的订单不出来,怀疑是缓存问题.
            ServiceFactory.getService();

            StringBuilder sb = new StringBuilder();
            //基础字段
            sb.Append(GetSelectFields());
            //补全字段
            sb.Append(",0.00 as OrigAllowances,0.00 as CancelOrigAmount,0.00 as NotCancelOrigAmount ");
            sb.Append(",SaleOrder.IdCustomer as IdCustomer,SaleOrderDetailDTO.IdInventory as IdInventory ");
            #region 参数OQL
            // Only the sale-order detail filter is applied; no unaudited-voucher condition is
            // added here.
            string saleOrderDetailSql = GetSaleOrderInWhereString(queryParameters);
            return FindDetailTable(sb.ToString(), saleOrderDetailSql);
            #endregion
        }

        /// <summary>
        /// A plain SELECT with no DISTINCT and no UNION, run on a DBSession.
        /// </summary>
        private DataTable FindDetailTable(string selectFields, string whereOql)
        {
            string fromName = @"[SA_SaleOrder_b] [SaleOrderDetailDTO]
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [SaleOrderDetailDTO].idbaseunit=[BaseUnit].id
                             LEFT OUTER JOIN [SA_SaleOrder] [SaleOrder] on [SaleOrderDetailDTO].idSaleOrderDTO=[SaleOrder].id
                             LEFT OUTER JOIN [AA_Partner] [SaleOrder.Customer] on [SaleOrder].idcustomer=[SaleOrder.Customer].id
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [SaleOrderDetailDTO].idinventory=[Inventory].id
                             LEFT OUTER JOIN [AA_Project] [Project] on [SaleOrderDetailDTO].idproject=[Project].id
                             LEFT OUTER JOIN  [AA_MarketingOrgan] [SaleOrder.MarketingOrgan] on [SaleOrder.MarketingOrgan].id =[SaleOrder].idmarketingOrgan
                             LEFT OUTER JOIN  [eap_EnumItem] [SaleOrder.Customer.CustomerType] on [SaleOrder.Customer.CustomerType].id =[SaleOrder.Customer].CustomerType ";

            //进行统计查询
            string sql = "select " + selectFields + " from " + fromName;
            if (whereOql != string.Empty)
            {
                sql = sql + " where " + whereOql;
            }

            DBSession dbs = DBSessionFactory.getDBSession();
            return dbs.findDataTable(sql);
        }

        /// <summary>
        /// Filters the order detail ids directly, with no source relation in between, so no text
        /// rewrite is needed.
        /// </summary>
        protected override string GetSaleOrderInWhereString(Dictionary<string, object> queryParameters)
        {
            string saleOrderDetailIdSql = GetSaleOrderDetailIdSql(queryParameters, "");
            return "SaleOrderDetailDTO.Id IN (" + saleOrderDetailIdSql + ")";
        }

    }
}
