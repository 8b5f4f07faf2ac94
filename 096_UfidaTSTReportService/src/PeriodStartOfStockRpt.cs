/*
 * Builds the SQL for a summary report over receipt/dispatch detail rows in ST_RDRecord_b, joined
 * to their header, unit, warehouse, inventory, voucher type and state tables. InitReportSqlContext
 * prepares the context with the join map and the data-permission field map, and GetReportSql then
 * turns the produced fragments into one statement. The statement is limited to a single fixed
 * voucher type id and grouped by the context's group-by columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.AopBase;
using Ufida.T.ST.Interface;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication;

namespace Ufida.T.ST.Report.Service {
	[Serializable]
    [ServiceContractAop]
    public class PeriodStartOfStockRpt : SumReportTemplateBase {

        #region 重写父类方法
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // The parts go in a fixed order: select list, joins, permission joins, where plus
            // data-permission filter, voucher-type filter, group by, order by.
            StringBuilder strSql = new StringBuilder("select ");

            strSql.Append(sqlResult.SelectSql);
            strSql.Append(sqlResult.JoinSql);
            // The permission helpers each receive the existing join text, so they can build their
            // extra joins from what is already joined.
            strSql.Append(STSqlHelper.AddLeftJoinForRDRecordAuth(sqlResult.JoinSql));
            //添加对计量单位表AA_Unit的连接
            strSql.Append(STSqlHelper.AddLeftJoinForBaseUnitRecordAuth(sqlResult.JoinSql));
            strSql.Append(STSqlHelper.AddLeftJoinForSubUnitRecordAuth(sqlResult.JoinSql));
            // The appended " and idvouchertype=..." needs WhereSql to have already opened a WHERE
            // clause.
            strSql.Append(sqlResult.WhereSql + sqlResult.DataAuthSql);
            strSql.Append(" and idvouchertype='AC3E4CA8-18ED-4E48-8464-F64379BCB10D' ");
            strSql.Append(" group by " + sqlResult.GroupBySql);
            strSql.Append(" " + sqlResult.OrderBySql);
            return strSql.ToString();
        }

        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // Stores the built context in the inherited sqlContext field before changing it, and
            // returns the same object.
            sqlContext = new SumReportSqlContextBuilder(c).GenerateReportSqlContext();

            //构造ST_PeriodStartOfStock的LeftJoin集合,做为参数
            sqlContext.FieldsAndLeftTablesMappingInfo = GetST_PeriodStartOfStockLeftJoin();
            //构造导航字段与主表字段约束对应
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;
        }

        private Dictionary<string, Dictionary<string, string>> GetST_PeriodStartOfStockLeftJoin()
        {
            Dictionary<string, Dictionary<string, string>> LeftjoinInfo = new Dictionary<string, Dictionary<string, string>>();

            // RDRecord_b is the driving table: it has " from" and is the only entry flagged
            // "true". Each later entry names its parent alias and join condition.
            LeftjoinInfo["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true");
            // The inner joins drop detail rows that have no matching header, unit, warehouse,
            // inventory or voucher type.
            LeftjoinInfo["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id", "false");
            LeftjoinInfo["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " inner join ", "RDRecord_b", "RDRecord_b.idBaseUnit=BaseUnit.id", "false");
            LeftjoinInfo["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false");
            LeftjoinInfo["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false");
            // This is a left join, so inventories with no class still keep their rows.
            LeftjoinInfo["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");
            LeftjoinInfo["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false");
            // The left join to the enum item subquery resolves VoucherState, and rows with no
            // matching item are kept.
            LeftjoinInfo["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' ) ", " left join ", "RDRecord", "RDRecord.VoucherState=State.id", "false");

            return LeftjoinInfo;
        }
        #endregion

        /// <summary>
        /// 获得報表单据数据权限字段表名映射集合
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetDataAuthFieldMapping() {
            // Each key is a navigation DTO name, and each value is the aliased column the
            // permission filter applies to. For example, WarehouseDTO restricts
            // RDRecord_b.idwarehouse.
            Dictionary<string, string> fieldMapping = new Dictionary<string, string>();
            //设置导航字段与字段映射关系
            fieldMapping["DepartmentDTO"] = "RDRecord.iddepartment";
            fieldMapping["PersonDTO"] = "RDRecord.idclerk";
            fieldMapping["UserDTO"] = "RDRecord.makerId";
            fieldMapping["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            fieldMapping["PartnerDTO"] = "RDRecord.idpartner";
            fieldMapping["InventoryDTO"] = "RDRecord_b.idinventory";
            fieldMapping["ProjectDTO"] = "RDRecord_b.IDProject";
            return fieldMapping;
        }
    }
}
