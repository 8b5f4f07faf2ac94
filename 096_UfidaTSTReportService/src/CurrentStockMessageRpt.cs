/*
 * Builds a current-stock query rooted at ST_CurrentStock, optionally adding Price and Amount
 * columns valued by a price source chosen in the search plan. InitReportSqlContext must run first.
 * It generates the context and makes CurrentStock the root table. It re-points the warehouse,
 * inventory, unit and price joins at that table and adds computed sub-quantity fields. It also
 * hides Price, Amount and IDInventoryClass from the ordinary field list and sets the
 * data-permission mapping. GetReportSql then assembles select, joins, where, data-auth and group
 * by. It adds the Inventory and BaseUnit joins itself when the generated joins lack them, and
 * keeps only rows with a positive base quantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.SCM.Base;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report.Execution;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.ST.Report.Service
{
    internal class CurrentStockMessageRpt : ExecutionReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {           
            var sb = new StringBuilder("select ");
            sb.Append(sqlResult.SelectSql);
            //价格来源
            string priceSource = "";
            // If the PriceSource item is absent, priceSource stays empty and neither the price
            // columns nor the price joins are added. The display text (BeginText) is matched
            // against the literal cases in GetAmountSelect.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["PriceSource"] != null)
            {
                priceSource = sqlContext.SearchPlanInfo.SearchPlanItems["PriceSource"].BeginText;
            }
            if(priceSource!="")
            {
                // GetAmountSelect and GetAmountSelectLeftJoin receive the same priceSource, so
                // aliases used in the select, such as SaleUnit or PurchaseUnit, are joined below.
                sb.Append(GetAmountSelect(priceSource));
            }
            // The base unit name is always selected. The check stops it being added twice when the
            // generated select already has it.
            if (!sqlResult.SelectSql.Contains("BaseUnit.Name"))
            {
                sb.Append(" ,BaseUnit.Name as BaseUnit");
            }
            sb.Append(sqlResult.JoinSql);
            // Inventory is joined here before the price joins, because the price expressions and
            // the price join conditions reference Inventory columns.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Inventory"))
            {
                sb.Append(" left join AA_Inventory as Inventory on CurrentStock.idInventory=Inventory.id ");
            }
            if(priceSource!="")
            {
                sb.Append(GetAmountSelectLeftJoin( priceSource));
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("BaseUnit"))
            {
                // Being an inner join, this drops stock rows whose base unit has no AA_Unit row.
                sb.Append(" inner join AA_Unit as BaseUnit on CurrentStock.idBaseUnit=BaseUnit.id ");
            }
            sb.Append(sqlResult.WhereSql) ;
            sb.Append(sqlResult.DataAuthSql);
            // The threshold treats null, zero, negative and tiny residual quantities as no stock.
            // The condition starts with "and", so it relies on WhereSql having opened the WHERE
            // clause.
            sb.Append(@" and isnull(CurrentStock.Basequantity,0)>0.00000001 ");
            // BaseUnit.Name is always a non-aggregated select column, so it is appended to any
            // grouping. This changes sqlResult.GroupBySql itself.
            if (sqlResult.GroupBySql != null&&sqlResult.GroupBySql.Length>0)
            {
                if (!sqlResult.GroupBySql.Contains("BaseUnit.Name"))
                {
                    sqlResult.GroupBySql += ",BaseUnit.Name";
                }
                sb.Append(" group by " + sqlResult.GroupBySql);
            }          
            return sb.ToString();
        }
        /// <summary>
        /// Each template has four placeholders. List reports fill them with nothing, and other
        /// report types wrap Price and Amount in sum( ). Default example for a list: "
        /// ,Inventory.latestCost as Price,BaseQuantity* Inventory.latestCost Amount". For other
        /// report types it becomes "sum(Inventory.latestCost) as Price,sum(BaseQuantity*
        /// Inventory.latestCost) Amount".
        /// </summary>
        string GetAmountSelect(string priceSource)
        {
            var sb = new StringBuilder();
            switch (priceSource)
            {
                case "参考成本":
                   sb.Append(" ,{0}Inventory.invSCost{1} as Price,{2}BaseQuantity* Inventory.invSCost{3} as Amount  ");
                   break;
                  // The base quantity is converted to sale units before it is multiplied by the
                  // sale price. For example, 24 base units with a changeRate of 12 and a price of
                  // 5 gives 24/12*5 = 10.
                  case "最新售价":
                   sb.Append(" ,{0}InventoryUnitPrice. latestSalePrice{1} as Price,{2}(BaseQuantity/SaleUnit.changeRate)* InventoryUnitPrice.latestSalePrice{3} as Amount  ");
                   break;
                      case "最新进价":
                   sb.Append(" ,{0}InventoryUnitPrice.LatestPPrice{1} as Price, {2}(BaseQuantity/PurchaseUnit.changeRate)* InventoryUnitPrice.LatestPPrice{3} as Amount  ");
                   break;
                // Any text that does not match a listed case falls back to the inventory's latest
                // cost.
                default:
                       sb.Append(" ,{0}Inventory.latestCost{1} as Price,{2}BaseQuantity* Inventory.latestCost{3} Amount  ");
                   break;
            }
            if (sqlContext.ReportType == Ufida.T.EAP.ReportModel.ReportType.List)
            {
                return string.Format(sb.ToString(), "", "", "", "");
            }
            return string.Format(sb.ToString(), "sum(", ")", "sum(", ")");
        }
        /// <summary>
        /// Only the sale and purchase price sources need extra tables. Every other source returns
        /// an empty string, because its expressions use only Inventory.
        /// </summary>
        string GetAmountSelectLeftJoin(string priceSource)
        {
            var sb = new StringBuilder();
            switch (priceSource)
            {
                case "最新售价":
                    // Price-trace rows are matched on the inventory's sale unit, and the purchase
                    // case below uses the purchase unit, so the price is in the same unit as the
                    // changeRate divisor.
                    sb.Append(" left join AA_InventoryPriceTrace as InventoryUnitPrice on CurrentStock.idinventory=InventoryUnitPrice.idinventory and  InventoryUnitPrice.idunit=Inventory.idunitBySale ");
                    sb.Append(" left join AA_Unit as SaleUnit on SaleUnit.id=Inventory.idunitBySale ");
                    break;
                case "最新进价":
                    sb.Append(" left join AA_InventoryPriceTrace as InventoryUnitPrice on CurrentStock.idinventory=InventoryUnitPrice.idinventory and  InventoryUnitPrice.idunit=Inventory.idunitbypurchase ");
                    sb.Append(" left join AA_Unit as PurchaseUnit on PurchaseUnit.id=Inventory.idunitbypurchase ");
                    break;
            }
            return sb.ToString();
        }
        protected override ExecutionReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // The context is generated fresh here rather than through the base initialiser, and
            // every mapping below is written onto it.
            sqlContext=new ExecutionReportSqlContextBuilder(c).GenerateReportSqlContext();

            sqlContext.NoShowFields.Add("Price");
            sqlContext.NoShowFields.Add("Amount");
            sqlContext.NoShowFields.Add("IDInventoryClass");          
            //增加字段：辅计一 二 三 四数量 
            sqlContext.SpecialFields.Add("Subquantity" ," (case  when ( CurrentStock.IDSubunit=CurrentStock.IDBaseUnit)then  MultiUnit.unit1ChangeRate*CurrentStock.basequantity else CurrentStock.subquantity end)");
            // These fields, and the Subquantity entry above, multiply the base quantity by the
            // MultiUnit change rates. Subquantity keeps the stored sub-quantity unless the sub
            // unit equals the base unit, in which case it uses unit1ChangeRate times the base
            // quantity.
            sqlContext.SpecialFields.Add("Subquantity2", "MultiUnit.unit2ChangeRate*CurrentStock.basequantity");
            sqlContext.SpecialFields.Add("Subquantity3", "MultiUnit.unit3ChangeRate*CurrentStock.basequantity");
            sqlContext.SpecialFields.Add("Subquantity4", "MultiUnit.unit4ChangeRate*CurrentStock.basequantity");
            //主表由原来的报表增加表ST_CurrentStock为主表
            sqlContext.FieldsAndLeftTablesMappingInfo["CurrentStock"] = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetLeftTableMapping("ST_CurrentStock ", " from", "", "", "true");
            //修改原来的联合关联顺序
            sqlContext.FieldsAndLeftTablesMappingInfo["Warehouse"] = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " left join ", " CurrentStock ", "CurrentStock.idwarehouse=Warehouse.id", "false");
            // Unlike the CurrentStock entry, which uses " from" and "true", each of these entries
            // names a join keyword, the alias it hangs off, and its condition, with "false".
            sqlContext.FieldsAndLeftTablesMappingInfo["Inventory"] = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", " left join ", "CurrentStock ", "CurrentStock.idinventory=Inventory.id", "false");
            // This is an inner join, so when it is used it drops stock rows that have no
            // AA_InventoryUnitPrice row for the inventory.
            sqlContext.FieldsAndLeftTablesMappingInfo["InventoryUnitPrice"] = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice ", " inner join ",
                "CurrentStock ", "CurrentStock.idinventory=InventoryUnitPrice.idinventory", "false");
            //存货分类
            sqlContext.FieldsAndLeftTablesMappingInfo["InventoryClass"] = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");
            //修改原来的联合查询，从CurrentStock关联计量单位
            sqlContext.FieldsAndLeftTablesMappingInfo["BaseUnit"] = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetLeftTableMapping(" AA_Unit ", " inner join ", " CurrentStock ", " CurrentStock.idBaseUnit=BaseUnit.id", "false");
            sqlContext.FieldsAndLeftTablesMappingInfo["SubUnit"] = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetLeftTableMapping(" AA_Unit ", " Left join ", " CurrentStock ", "  CurrentStock.idSubUnit=SubUnit.id ", "false");
            // MultiUnit hangs off Inventory rather than CurrentStock, so the Subquantity fields
            // need the Inventory join as well.
            sqlContext.FieldsAndLeftTablesMappingInfo["MultiUnit"] = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Inventory_MultiUnit ", " Left join ", " Inventory ", "  MultiUnit.IDInventory=Inventory.ID", "false");
           sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;
        }
        /// <summary>
        /// Only warehouse and inventory are mapped, and both use CurrentStock's own columns. The
        /// inventory value carries a leading space.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["WarehouseDTO"] = "CurrentStock.idwarehouse";
            //存货标识字段使用现存量表中本身的字段，Inventory.id运算会影响效率，增加执行时间
            dic["InventoryDTO"] = " CurrentStock.idinventory";
            return dic;
        }
    }
    }
