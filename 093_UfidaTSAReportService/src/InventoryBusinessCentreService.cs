/*
 * Builds and runs the inventory-versus-sales-voucher report query against current stock, then
 * sorts and pages the result in memory. FindPage reads the current saved search plan and turns its
 * Numberdays, BusiType.Code, Condition and Amount items into SQL fragments. It joins these with
 * data-permission fragments from the Get...AuthSql helpers, all of which go through GetStrAuthSql
 * and the session user. The business type picks the voucher source: 04 and 05 read sales orders;
 * 06 and 07 read sales invoices or deliveries depending on invoice mode, and also union stock
 * records of one voucher type. Codes 05 and 07 wrap the result in a NOT IN over current stock, and
 * GetTableByPage then copies out one clamped page.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Ufida.T.SA.Report.Interface;

using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Session;

using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Base.Util;

using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Query.Interface;

using Ufida.T.EAP.Data;
using Ufida.T.EAP.DTOPersister;

using Ufida.T.EAP.QueryExt.Interface;

using PD = Ufida.T.SA.DTO;
using ST = Ufida.T.SA.DTO;
using AA = Ufida.T.AA.DTO;
using SC = Ufida.T.SCM.Base;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using System.Data;

using Ufida.T.AA.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.ST.Interface;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 期初销售业务单据库存情况
    /// </summary>
    public class InventoryBusinessCentreService : IInventoryBusinessCentre, IReportAssociate
    {
        /// <summary>
        /// 得到当前营销组织
        /// </summary>
        private MarketingOrganDTO GetCurrentMarketingOrgan()
        {
            // The stock service is resolved on every call. FindPage calls this only when marketing
            // organs are managed, and concatenates the returned ID into SQL text.
            ICommonOfStock scPos = ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock;
            return scPos.GetCurrentMarketingOrgan();
        }

        //是否开启发票模式
        private bool IsDeliveryInvoice = SASqlHelper.IsInvoiceAccount();

        /// <summary>
        /// 期初销售业务单据库存情况表报表查询
        /// </summary>
        /// <param name="totalCount"></param>
        /// <param name="totalPage"></param>
        /// <param name="currentPage"></param>
        /// <param name="pageSize"></param>
        /// <param name="searchStyle"></param>
        /// <returns></returns>
        public Ufida.T.EAP.Data.UFTable FindPage(out int totalCount, out int totalPage, int currentPage, int pageSize, string searchStyle)
        {
            // queryBuilder collects the voucher query. selectBaseBuilder is filled only for
            // business types 05 and 07, as an outer stock query with {BuyInventory} and {amount}
            // placeholders. selectRetailBaseBuilder holds the stock-record branch used for 06 and
            // 07.
            StringBuilder queryBuilder = new StringBuilder();
            StringBuilder selectBaseBuilder = new StringBuilder();

            StringBuilder selectRetailBaseBuilder = new StringBuilder();
            string selectBaseStr = "";
            // The organ filters stay empty unless organs are managed, so the later concatenations
            // add nothing in that case.
            string marketingORG = "";
            string whERMarketingORG = "";
            string hERMarketingORG = "";
            ISearchService searchService = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
            // All search values come from the saved current plan for this report; of the search
            // settings, only searchStyle arrives as a parameter.
            SearchPlanInfo searchPlan = searchService.GetCurrentSearchPlan("SA_InventoryBusinessCentre", SearchStyle.Advanced);
            SearchPlanItemCollection planItems = searchPlan.SearchPlanItems;
            ICommonOfStock closePos = ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock;
            bool orgManaged = closePos.IsMarketingOrganManaged();

            if (orgManaged)
            {
                marketingORG = GetCurrentMarketingOrgan().ID.ToString();
                whERMarketingORG = " and currentstock.idmarketingorgan='" + marketingORG + "' ";
                hERMarketingORG = " and head.idmarketingorgan='" + marketingORG + "' ";
            }
            
            #region 清除非深度高级的业务参数
            // For a plain advanced search the four deep-search items are blanked. Every branch
            // below then sees empty values: no date window, the business type defaulting to 04,
            // and no amount condition.
            if (searchStyle == "Advanced")
            {
                planItems["Numberdays"].BeginValue = "";
                planItems["BusiType.Code"].BeginValue = "";
                planItems["Condition"].BeginValue = "";
                planItems["Amount"].BeginValue = "";
            }

            #endregion

            #region setHead
            DateTime loginDate = LoginInfoHelper.GetLoginDate();
            StringBuilder setHead = new StringBuilder();
            StringBuilder setAmount = new StringBuilder();
            //在天数前加负号，表示这个数是往之前减去的天数
            //在使用它的值时都要记住取绝对值
            string numberDayStr = string.Empty;
            if (planItems["Numberdays"] != null && planItems["Numberdays"].BeginValue != "")
            {
                numberDayStr = planItems["Numberdays"].BeginValue;
                // cunntAllDate is the count of whole days from 1970-01-01 to the login date and is
                // the largest look-back allowed. For example, a login date of 1970-01-31 gives 30.
                DateTime cunntDT = Convert.ToDateTime("1970-01-01");
                TimeSpan ts = loginDate - cunntDT;
                int cunntAllDate = ts.Days;
                #region 处理用户在天数中输入的是非数字，以及天数大于进一天的情况
                int numberDayInt = 0;
                // For a non-integer entry numberDayInt stays 0. After this catch and the parse
                // check further down, the offset ends as minus the full day count: "abc" with 30
                // days available becomes -30.
                try
                {
                    numberDayInt = Convert.ToInt32(numberDayStr);
                }
                catch (Exception)
                {
                    //转换为int时如果发生异常，则将当前天数直接赋值给numberDayStr
                    numberDayStr = cunntAllDate.ToString();
                    //由于数据库的numberDayStr在取值时要求天数是往之前减去的，且是负值，所以要在数据前加负号，目的就是为了告
                    //诉数据库，所欲在计算天数时是往之前减去天数的
                    if (numberDayInt >= 0)
                    {
                        numberDayStr = "-" + numberDayStr;
                    }
                }
                //处理用户输入的天数大于当前天
                if (numberDayInt >= 0)//表示从某一日开始往后的天数，其实不存在
                {
                    // Positive entries are clamped to the available days and then negated. With 30
                    // days, 45 becomes -30 and 10 becomes -10. An entry of 0 becomes -0, so only
                    // vouchers dated on or after the login date remain.
                    if (numberDayInt > cunntAllDate)
                    {
                        numberDayStr = cunntAllDate.ToString();
                    }
                    numberDayStr = "-" + numberDayStr;
                }
                else//表示往前的天数
                {
                    // A negative entry is clamped by its absolute value and keeps its minus sign,
                    // so the offset reaches dateadd as a look-back.
                    numberDayStr = Math.Abs(numberDayInt).ToString();
                    if (Math.Abs(numberDayInt) > cunntAllDate)
                    {
                        numberDayStr = cunntAllDate.ToString();
                    }
                    numberDayStr = "-" + numberDayStr;
                }
                #endregion
                if (!string.IsNullOrEmpty(numberDayStr))
                {
                    //当输入的日期为非数字或转换为日期时转换为数字时
                    //现在日期减
                    try
                    {
                        // The AddDays result is not kept. The call only checks that the offset
                        // parses as an int, and the catch falls back to the full look-back.
                        loginDate.AddDays(Convert.ToInt32(numberDayStr));
                    }
                    catch (Exception)
                    {
                        numberDayStr = cunntAllDate.ToString();
                        if (numberDayInt >= 0)
                        {
                            numberDayStr = "-" + numberDayStr;
                        }
                    }
                    // loginDate is concatenated in its current-culture ToString form, and dateadd
                    // counts back from it by the negative offset.
                    setHead.Append(" and head.voucherdate>=dateadd(day, " + numberDayStr + ", '" + loginDate + "') ");
                }
            }
            #endregion
            
            //缺货单据
            string SASQLBusiType = string.Empty;
            // Only codes 05 and 07 build the outer stock query. Its NOT IN subquery takes the
            // inventory ids returned by the voucher query, so the outer result lists stock items
            // within the user's permission scope that have no matching voucher.
            if (planItems["BusiType.Code"] != null && planItems["BusiType.Code"].BeginValue != "")
            {
                SASQLBusiType = planItems["BusiType.Code"].BeginValue;
                if (SASQLBusiType == "05" || SASQLBusiType == "07")
                {
                    // Both placeholders are filled after the voucher query is complete. {amount}
                    // receives the having clause without the detail. prefix, because at that point
                    // the grouping runs over the derived table named voucher.
                    selectBaseBuilder.Append(@"
                        select   inventory.id as ID,
                                 inventory.code as Code,
                                 inventory.name as Name,
                                 inventory.Specification as Specification,
                                 unit.name as Unit,
                                 inventory.LowQuantity as LowQuantity,
                                 inventory.TopQuantity as TopQuantity,
                                 inventory.SafeQuantity as SafeQuantity,
                                 inventory.AvagCost as AvagCost,
                                 sum(isnull(currentstock.baseQuantity,0)) as BaseQuantity,
                                 max(isnull(currentstock.baseQuantity,0)+isnull(currentstock.onwayBaseQuantity,0)-( isNull(CurrentStock.forsaleorderbasequantity,0)+isNull(CurrentStock.saleDeliverybasequantity,0)+ isNull(CurrentStock.forsaledispatchbasequantity,0)+  
                                 isNull(CurrentStock.materialForSendbasequantity,0)+ isNull(CurrentStock.transfordispatchbasequantity,0) + 
                                 isNull(CurrentStock.otherfordispatchbasequantity,0) + isNull(CurrentStock.producefordispatchbasequantity,0))) as CanUseBaseQuantity  
                        from     aa_inventory as inventory
                                 inner join aa_unit unit on inventory.idunit=unit.id
                                 inner join st_currentstock currentstock ON  currentstock.idinventory=inventory.id
                            where  (1=1) " + whERMarketingORG + GetInventoryAuthSql() + @" and inventory.id not in 
                                    (
                                        select   id
                                        from   
                                                (
									                {BuyInventory}
									                ) voucher group by id {amount}
								            )group by inventory.id,
                         inventory.code,
                         inventory.name, 
                         inventory.Specification,unit.name,inventory.LowQuantity,inventory.TopQuantity,inventory.SafeQuantity,inventory.AvagCost");
                }
            }
            //页面选择销售类型，以下信息根据销售类型进行改写，如果所选销售类型不属于以下信息，则首先销售发货,零售退货，委托代销有优先概念
            string SOTable = string.Empty;
            string authSql = string.Empty;
            string finalSql = string.Empty;
            string SDRecord = "st_rdrecord";
            string TaxAmount = string.Empty;
            if (SASQLBusiType == "")
            {
                // An empty business type is treated as sales orders, so SOTable and TaxAmount are
                // always set before the SQL is built.
                SASQLBusiType = "04"; //这是为了设置页面只做了每天计算，SASQLBusiType为空时，sql语句改变问题
            }
            if (SASQLBusiType == "04" || SASQLBusiType == "05")
            {
                SOTable = "sa_saleorder";
                TaxAmount = "taxamount";
                authSql = GetSaleOrderAuthSql();
            }
            else if (SASQLBusiType == "06" || SASQLBusiType == "07")
            {                
                // The invoice-mode field is read once, when the service object is constructed, and
                // decides which of the two voucher tables 06 and 07 use.
                if (IsDeliveryInvoice)
                {
                    SOTable = "sa_saleinvoice";

                }
                else
                {
                    SOTable = "sa_saledelivery";
                }
                TaxAmount = "taxamount";
                // The delivery or invoice permission fragment is used here; it includes a
                // warehouse key, which the sales-order fragment does not have.
                authSql = GetSaleAuthSql();
            }

            // The join key comes from the table name without its three-character prefix:
            // sa_saleorder gives saleorder, so the join reads detail.idsaleorderdto = head.id.
            string Dto = SOTable.Substring(3);
            // st_rdrecord gives rdrecord, so the stock-record branch joins on
            // detail.idrdrecorddto.
            string DetailDto = SDRecord.Substring(3);

            string numberCondition = string.Empty;//用来判断怎么匹配
            string havingPrefix = string.Empty;
            // The comparison applies to every business type; for 05 and 07 the having clause
            // filters the voucher subquery in place of {amount}.
            if (planItems["Condition"] != null && planItems["Condition"].BeginValue != "")
            {
                numberCondition = planItems["Condition"].BeginValue;
                string numberConditionStr = string.Empty;
                // Codes 00 to 04 map to >=, >, =, <= and <. Any other code leaves the operator
                // empty, and no having clause is built.
                if (numberCondition == "00")
                {
                    numberConditionStr = ">=";
                }
                else if (numberCondition == "01")
                {
                    numberConditionStr = ">";
                }
                else if (numberCondition == "02")
                {
                    numberConditionStr = "=";
                }
                else if (numberCondition == "03")
                {
                    numberConditionStr = "<=";
                }
                else if (numberCondition == "04")
                {
                    numberConditionStr = "<";
                }
                // The having clause is written together with the amount below, and only for a
                // known code.
                if (numberConditionStr != "")
                {
                    // The clause compares the sum of absolute detail amounts, so negative lines
                    // count by their size: amounts of -50 and 30 give 80.
                    havingPrefix = " having sum(isnull(abs(detail." + TaxAmount + "),0))" + numberConditionStr;
                }
                //订单金额
            }
            string numberValue = string.Empty;
            if (planItems["Amount"] != null && planItems["Amount"].BeginValue != "")
            {
                numberValue = planItems["Amount"].BeginValue;
                decimal amountValue;
                // Text that does not parse with the invariant number style becomes 0.
                // Re-formatting also turns input such as "1,234.5" into 1234.5 before it is placed
                // into SQL.
                numberValue = decimal.TryParse(numberValue, NumberStyles.Number, CultureInfo.InvariantCulture, out amountValue)
                    ? amountValue.ToString(CultureInfo.InvariantCulture)
                    : "0";
                // setAmount is written only here. It stays empty unless both a known Condition and
                // an Amount are present, so one without the other adds nothing.
                if (havingPrefix != "")
                {
                    setAmount.Append(havingPrefix + numberValue + " ");
                }
            }
            
            //以下为sql语句

            string selectSQL= @"
                select   inventory.id as ID,
                                 inventory.code as Code,
                                 inventory.name as Name,
                                 inventory.Specification as Specification,
                                 unit.name as Unit,
                                 inventory.LowQuantity as LowQuantity,
                                 inventory.TopQuantity as TopQuantity,
                                 inventory.SafeQuantity as SafeQuantity,
                                 inventory.AvagCost as AvagCost,
                                 sum(isnull(currentstock.baseQuantity,0)) as BaseQuantity,
                                 max(isnull(currentstock.baseQuantity,0)+isnull(currentstock.onwayBaseQuantity,0)-( isNull(CurrentStock.forsaleorderbasequantity,0)+isNull(CurrentStock.saleDeliverybasequantity,0)+ isNull(CurrentStock.forsaledispatchbasequantity,0)+  
                                 isNull(CurrentStock.materialForSendbasequantity,0)+ isNull(CurrentStock.transfordispatchbasequantity,0) + 
                                 isNull(CurrentStock.otherfordispatchbasequantity,0) + isNull(CurrentStock.producefordispatchbasequantity,0))) as CanUseBaseQuantity ,
                                 sum(isnull(detail."+ TaxAmount + @",0)) as taxamount
                         from     "+SOTable+@"_b as detail
                         inner join "+SOTable+@" as head on detail.id" + Dto + @"dto = head.id
                         inner join aa_inventory as inventory on detail.idinventory = inventory.id
                         inner join aa_unit as unit on detail.idbaseunit=unit.id
                         inner join st_currentstock currentstock ON  (detail.idinventory =currentstock.idinventory and ISNULL(detail.idwarehouse,'00000000-0000-0000-0000-000000000000')=isnull(currentstock.idwarehouse,'00000000-0000-0000-0000-000000000000'))                         
            ";
            queryBuilder.Append(selectSQL);

            // Vouchers are limited to one fixed voucher state. The organ and date fragments each
            // begin with " and ", so they append straight after it.
            queryBuilder.Append(" where head.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' " + hERMarketingORG + "" + setHead + "");
            // authSql starts with " and " because every fragment comes from GetStrAuthSql.
            queryBuilder.Append(authSql);
            queryBuilder.Append(@"
                group by inventory.id,
                         inventory.code,
                         inventory.name, 
                         inventory.Specification,unit.name,inventory.LowQuantity,inventory.TopQuantity,inventory.SafeQuantity,inventory.AvagCost ");
            // For 04 the having clause attaches directly to this query. For 05 and 07 it goes into
            // {amount}, and for 06 it is placed on the outer grouping further down.
            queryBuilder.Append(SASQLBusiType == "04" ? setAmount.ToString() : ""); //销售订单需要的

            //当选择零售它的显示出来的加法应该是销售发货和零售退货
            if (SASQLBusiType == "06" || SASQLBusiType == "07")
            {
                selectRetailBaseBuilder.Append(@"
                select   inventory.id as ID,
                                 inventory.code as Code,
                                 inventory.name as Name,
                                 inventory.Specification as Specification,
                                 unit.name as Unit,
                                 inventory.LowQuantity as LowQuantity,
                                 inventory.TopQuantity as TopQuantity,
                                 inventory.SafeQuantity as SafeQuantity,
                                 inventory.AvagCost as AvagCost,
                                 sum(isnull(currentstock.baseQuantity,0)) as BaseQuantity,
                                 max(isnull(currentstock.baseQuantity,0)+isnull(currentstock.onwayBaseQuantity,0)-( isNull(CurrentStock.forsaleorderbasequantity,0)+isNull(CurrentStock.saleDeliverybasequantity,0)+ isNull(CurrentStock.forsaledispatchbasequantity,0)+  
                                 isNull(CurrentStock.materialForSendbasequantity,0)+ isNull(CurrentStock.transfordispatchbasequantity,0) + 
                                 isNull(CurrentStock.otherfordispatchbasequantity,0) + isNull(CurrentStock.producefordispatchbasequantity,0))) as CanUseBaseQuantity ,
                                 sum(isnull(detail." + TaxAmount + @",0)) as taxamount
                         from     " + SDRecord + @"_b as detail
                         inner join " + SDRecord + @" as head on detail.id" + DetailDto + @"dto = head.id
                         inner join aa_inventory as inventory on detail.idinventory = inventory.id
                         inner join aa_unit as unit on detail.idbaseunit=unit.id
                         inner join st_currentstock currentstock ON  (detail.idinventory =currentstock.idinventory and ISNULL(detail.idwarehouse,'00000000-0000-0000-0000-000000000000')=isnull(currentstock.idwarehouse,'00000000-0000-0000-0000-000000000000'))                         
            ");
                // Stock records are limited to one voucher type, with the same state, organ and
                // date filters as the voucher branch.
                selectRetailBaseBuilder.Append(" where head.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and head.idvouchertype='CE55890B-19DE-45B7-969D-99CAEB47A050' " + hERMarketingORG + "" + setHead + "");
                finalSql = GetRetailDispatchAuthSql();
                // This branch uses the retail dispatch permission fragment, which maps the partner
                // to head.idpartner.
                selectRetailBaseBuilder.Append(finalSql);
                selectRetailBaseBuilder.Append(@"
                group by inventory.id,
                         inventory.code,
                         inventory.name, 
                         inventory.Specification,unit.name,inventory.LowQuantity,inventory.TopQuantity,inventory.SafeQuantity,inventory.AvagCost ");
                //如果有备料的话，一起读出来
                if (selectBaseBuilder.Length > 0)
                {
                    // StringBuilder.Replace changes selectBaseBuilder in place and returns it, so
                    // after these lines queryBuilder and selectBaseBuilder are the same object.
                    queryBuilder = selectBaseBuilder.Replace("{BuyInventory}", queryBuilder.ToString() + " union " + selectRetailBaseBuilder.ToString());
                    // setAmount.Replace also changes setAmount itself, so the detail. prefix is
                    // gone for any later use.
                    queryBuilder = selectBaseBuilder.Replace("{amount}", setAmount.Replace("detail.", "").ToString());
                }
                if (SASQLBusiType == "06")
                {
                    // Code 06: stock and amount are summed per inventory across the voucher branch
                    // and the stock-record branch, then the having clause is applied to the
                    // combined taxamount.
                    selectBaseStr = @"select ID,Code,Name,Specification,Unit,LowQuantity,TopQuantity,SafeQuantity,SUM(BaseQuantity) as BaseQuantity,SUM(CanUseBaseQuantity) as CanUseBaseQuantity,
SUM(taxamount) as taxamount from (" + queryBuilder.ToString() + " union " + selectRetailBaseBuilder.ToString() + ") temp group by ID,Code,Name,Specification,Unit,LowQuantity,TopQuantity,SafeQuantity,AvagCost " + setAmount.Replace("detail.", "").ToString() + "";
                }
                else
                {
                    // Code 07: queryBuilder now holds the outer NOT IN stock query. It is
                    // regrouped without taxamount because that query has no amount column.
                    selectBaseStr = "select ID,Code,Name,Specification,Unit,LowQuantity,TopQuantity,SafeQuantity,SUM(BaseQuantity) as BaseQuantity,SUM(CanUseBaseQuantity) as CanUseBaseQuantity from (" + queryBuilder.ToString() + ") temp group by ID,Code,Name,Specification,Unit,LowQuantity,TopQuantity,SafeQuantity,AvagCost ";
                }

            }
            else
            {
                if (selectBaseBuilder.Length > 0)
                {
                    // Code 05: the sales-order query becomes the NOT IN subquery, and
                    // discountamount in the having text is replaced by taxamount. Code 04 skips
                    // this and uses the voucher query as it stands.
                    queryBuilder = selectBaseBuilder.Replace("{BuyInventory}", queryBuilder.ToString());
                    queryBuilder = selectBaseBuilder.Replace("{amount}", setAmount.Replace("detail.", "").Replace("discountamount", "taxamount").ToString());
                }
                selectBaseStr = queryBuilder.ToString();
            }

            DBSession iDBSession = DBSessionFactory.getDBSession();

            // The whole result is loaded into memory; paging happens afterwards in GetTableByPage.
            DataTable returnResultSet = iDBSession.findDataTable(selectBaseStr);

            UFTable returnUFTable = new UFTable();

            // Rows are ordered by Code ascending. totalCount and totalPage come from
            // GetTableByPage, while CurrentPageNum reports currentPage as passed in.
            returnUFTable.DataTable = GetTableByPage(returnResultSet, out totalCount, out totalPage, currentPage, pageSize, " Code asc ");
            returnUFTable.PagePara.TotalCount = totalCount;
            returnUFTable.PagePara.PerPageSize = pageSize;
            returnUFTable.PagePara.TotalPageNum = totalPage;
            returnUFTable.PagePara.CurrentPageNum = currentPage;

            return returnUFTable;
        }

        /// <summary>
        /// 对结果排序并取出指定页的数据
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="totalCount"></param>
        /// <param name="totalPage"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="orderFields"></param>
        /// <returns></returns>
        private DataTable GetTableByPage(DataTable dt, out int totalCount, out int totalPage, int pageIndex, int pageSize, string orderFields)
        {
            // DataTable.Select with an empty filter returns all rows, sorted by orderFields. The
            // rows are copied into an empty clone so that row positions follow that sort.
            DataTable sortedTable = dt.Clone();
            DataRow[] sortedRows = dt.Select("", orderFields);
            foreach (DataRow row in sortedRows)
            {
                sortedTable.ImportRow(row);
            }
            totalCount = sortedTable.Rows.Count;
            // A zero or negative pageSize throws here, before the division below.
            if (pageSize <= 0)
            {
                throw new Exception("pagesize da yu 0");
            }
            // For example, 23 rows with a pageSize of 10 give 3 pages.
            totalPage = Convert.ToInt32(Math.Ceiling((double)totalCount / pageSize));
            // pageIndex is zero-based. A negative value becomes 0, and a value past the end
            // becomes the last page, or 0 when there are no rows. Index 5 with 3 pages becomes 2.
            if (pageIndex < 0)
            {
                pageIndex = 0;
            }
            else if (pageIndex > totalPage - 1)
            {
                pageIndex = totalPage == 0 ? 0 : totalPage - 1;
            }
            int firstRow = pageIndex * pageSize;
            // Index 2, page size 10 and 23 rows give rows 20 to 22. With no rows lastRow is -1, so
            // the loop copies nothing.
            int lastRow = Math.Min(firstRow + pageSize - 1, totalCount - 1);
            DataTable pageTable = sortedTable.Clone();
            for (int rowIndex = firstRow; rowIndex <= lastRow; rowIndex++)
            {
                pageTable.ImportRow(sortedTable.Rows[rowIndex]);
            }
            return pageTable;
        }

        /// <summary>
        /// 得到销售发货（或发票）数据过滤语句
        /// </summary>
        /// <returns></returns>
        public string GetSaleAuthSql()
        {
            string authSql = string.Empty;
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Each permission entity is mapped to the column that holds its id, using the head and
            // detail aliases that FindPage uses.
            dic["DepartmentDTO"] = "head.iddepartment";
            dic["InventoryDTO"] = "detail.idinventory";
            dic["PersonDTO"] = "head.idclerk";
            dic["PartnerDTO"] = "head.idcustomer";
            dic["ProjectDTO"] = "detail.idproject";
            dic["WarehouseDTO"] = "detail.idwarehouse";
            authSql = GetStrAuthSql(dic);
            // The invoice setting is read again here instead of from the field. When it is on,
            // delivery references in the returned text are renamed to invoice references.
            if (SASqlHelper.IsInvoiceAccount())
            {
                authSql = authSql.Replace("SaleDelivery.", "SaleInvoice.").Replace("SaleDeliveryDetailDTO.", "SaleInvoiceDetailDTO.");
            }
            return authSql;
        }

        /// <summary>
        /// 得到销售订单数据过滤语句
        /// </summary>
        /// <returns></returns>
        public string GetSaleOrderAuthSql()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["DepartmentDTO"] = "head.iddepartment";
            dic["InventoryDTO"] = "detail.idinventory";
            dic["PersonDTO"] = "head.idclerk";
            // The partner permission covers the customer and the settlement customer columns,
            // passed as one comma-separated value.
            dic["PartnerDTO"] = "head.idcustomer,head.idsettleCustomer";
            dic["ProjectDTO"] = "detail.idproject";
            return GetStrAuthSql(dic);
        }
        /// <summary>
        /// 得到零售发货数据过滤语句
        /// </summary>
        /// <returns></returns>
        public string GetRetailDispatchAuthSql()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["DepartmentDTO"] = "head.iddepartment";
            dic["InventoryDTO"] = "detail.idinventory";
            dic["PersonDTO"] = "head.idclerk";
            dic["PartnerDTO"] = "head.idpartner";
            dic["ProjectDTO"] = "detail.idproject";
            dic["WarehouseDTO"] = "detail.idwarehouse";
            return GetStrAuthSql(dic);
        }
        /// <summary>
        /// 得到存货的过滤数据语句
        /// </summary>
        /// <returns></returns>
        public string GetInventoryAuthSql()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            // Uses the inventory alias from FindPage's outer stock query for codes 05 and 07.
            dic["InventoryDTO"] = "inventory.id";
            return GetStrAuthSql(dic);
        }
        /// <summary>
        /// 得到数据过滤语句
        /// </summary>
        /// <param name="dic"></param>
        /// <returns></returns>
        public string GetStrAuthSql(Dictionary<string, string> dic)
        {
            UserSession session = SessionManager.getSession();
            // The user id comes from the UserInfo entry stored in the current session.
            UserInfo userInfo = (UserInfo)session["UserInfo"];
            string authSql = SASqlHelper.GetDataAuthSql(userInfo.UserID, dic);
            // The " and " prefix lets each fragment append straight after an existing WHERE
            // condition.
            return " and " + authSql;
        }

        public ReportAssociateResult ExecuteAssociate(ReportQueryContext context)
        {
            // Report association is not supported; every call throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
