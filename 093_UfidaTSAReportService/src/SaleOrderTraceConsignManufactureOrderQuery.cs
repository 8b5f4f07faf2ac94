/*
 * Lists outsourced order lines reached through the outsourced order trace table for the selected
 * sale orders. The constructor sets the aliases, voucher type name and menu code that the
 * inherited GetSelectFields writes into the shared column template. Query then adds the sale-order
 * and unaudited filters before FindDetailTable builds and runs the SQL.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Dal;
using System.Data;

using Ufida.T.SA.DTO;
namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售订单追踪报表_委外加工单BRO
    /// </summary>
    public class SaleOrderTraceConsignManufactureOrderQuery : SaleOrderTraceConsignQuery
    {
        /// <summary>
        /// These aliases must match those in FindDetailTable's from clause, because GetSelectFields
        /// swaps them into column names such as ConsignManufactureOrder.Code.
        /// </summary>
        public SaleOrderTraceConsignManufactureOrderQuery() {
            this.headerRoleName = "ConsignManufactureOrder";
            this.detailDTOName = "ConsignManufactureOrderDetailDTO";
            this.voucherType = VoucherType.ConsignManufactureOrder.Name;
            this.menuCode = "MP15";
        }

        /// <summary>
        /// 报表的查询方法
        /// </summary>
        /// <param name="queryParameters">参数表</param>
        /// <returns></returns>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            string selectFields = GetSelectFields();
            
            List<string> whereStrList=new List<string>();

            string saleOrderInWhere="";
            saleOrderInWhere = GetSaleOrderInWhereString(queryParameters);

            whereStrList.Add(saleOrderInWhere);

            string unAuditWhere = string.Empty;
            // This class does not override GetUnAuditWhereString, so the inherited result is added
            // as its own AND term.
            unAuditWhere = GetUnAuditWhereString(VoucherType.ConsignManufactureOrder, this.headerRoleName, queryParameters);

            if (!string.IsNullOrEmpty(unAuditWhere))
            {
                whereStrList.Add(unAuditWhere);
            }
            

            string whereOql=string.Join(" AND ",whereStrList.ToArray());

            return FindDetailTable(selectFields, whereOql);
        }

        /// <summary>
        /// 查找明细账数据
        /// </summary>
        /// <param name="selectFields"></param>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        private DataTable FindDetailTable(string selectFields, string whereOql)
        {
            // Rows start from the trace table, and inventory and unit come through the order line.
            // distinct folds identical rows that arise when several trace rows point to the same
            // order line.
            string fromString = @"[MP_ConsignManufactureOrder_Trace] [Trace] 
                            left join [MP_ConsignManufactureOrder_b] [ConsignManufactureOrderDetailDTO] on [ConsignManufactureOrderDetailDTO].id = [Trace].idConsignManufactureOrderDetailDTO
                            left join [MP_ConsignManufactureOrder] [ConsignManufactureOrder] on [ConsignManufactureOrder].id=[ConsignManufactureOrderDetailDTO].idConsignManufactureOrderDTO
                            left join [AA_Inventory] [Inventory] on Inventory.id = [ConsignManufactureOrderDetailDTO].idInventory
                            left join [AA_Unit] [BaseUnit] on [BaseUnit].id=[Inventory].idUnit";
            string sql="select distinct " + selectFields+ " from "+fromString;
            // An empty filter list leaves the query with no WHERE. Unlike the settlement and
            // inbound queries, no not-null link tests are added here.
            if (whereOql != string.Empty)
            {
                sql = sql + " where " + whereOql;

            }


            // Runs the finished SQL and returns its rows unchanged.
            DBSession dbsession = DBSessionFactory.getDBSession();
            return dbsession.findDataTable(sql);
        }
    }
}
