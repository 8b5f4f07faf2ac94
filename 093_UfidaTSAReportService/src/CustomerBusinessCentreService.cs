/*
 * Builds a SQL query for a customer sales analysis from the current saved search plan, runs it,
 * and returns one page of rows. FindPage reads each plan item and turns it into WHERE, HAVING or
 * IN fragments. It picks sales orders, deliveries or invoices as the source table and appends the
 * user's data-permission fragment built through GetStrAuthSql. For business types 01 and 07 the
 * aggregate of buying customers is nested into a NOT EXISTS query, so the result lists customers
 * without such vouchers. The whole result is loaded into memory, and GetTableByPage sorts it by
 * code and cuts out the requested page.
 */
using System;
using System.Text;
using System.Data;
using System.Globalization;
using System.Collections.Generic;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.BAP.Base.Util;
using Ufida.T.EAP.Data;
using Ufida.T.SA.Report.Interface;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 客户业务数据分析
    /// </summary>
    public class CustomerBusinessCentreService : ICustomerBusinessCentreService
    {
        #region 成员变量

        /// <summary>
        /// Read once when the service object is created; when true, business types 06 and 07 use
        /// sa_saleinvoice instead of sa_saledelivery.
        /// </summary>
        private bool IsDeliveryInvoice = SASqlHelper.IsInvoiceAccount();

        #endregion 

        #region 具体查询方法

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="totalCount">总记录条数</param>
        /// <param name="totalPage">总页数</param>
        /// <param name="currentPage">第几页</param>
        /// <param name="pageSize">每页条数</param>
        /// <param name="searchStyle">方案方式:common,advanced</param>
        /// <returns>DataTable</returns>
        public UFTable FindPage(out int totalCount, out int totalPage, int currentPage, int pageSize, string searchStyle)
        {
            #region sql拼接
            StringBuilder strBuilder = new StringBuilder();//拼接出还中间表
            // Holds the outer NOT EXISTS query for business types 01 and 07 and stays empty
            // otherwise; its length later decides whether the main query is nested inside it.
            StringBuilder strBuilderPart = new StringBuilder();

            ISearchService service = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
            // The plan is always read in the common style; the searchStyle argument only decides
            // below whether some items are cleared.
            SearchPlanInfo currentSearchPlanInfo = service.GetCurrentSearchPlan("SA_CustomerBusinessCentre", SearchStyle.common);
            SearchPlanItemCollection searchPlanCollection = currentSearchPlanInfo.SearchPlanItems;

            // For the advanced style these items are blanked, so the blocks below skip them as if
            // nothing had been entered.
            if (searchStyle == "Advanced")
            {
                searchPlanCollection["Numberdays"].BeginValue = "";
                searchPlanCollection["BusiType.Code"].BeginValue = "";
                searchPlanCollection["Inventory.Code"].BeginValue = "";
                searchPlanCollection["Inventory.Code"].EndValue = "";
                searchPlanCollection["Condition"].BeginValue = "";
                searchPlanCollection["Amount"].BeginValue = "";
                searchPlanCollection["Person.ID"].BeginValue = "";
            }

            //登录日期
            DateTime date = LoginInfoHelper.GetLoginDate();

            // strBuilderCondition gathers AND fragments for the WHERE clause, and strBuilderHaving
            // gathers the optional HAVING fragment for the grouped sums.
            StringBuilder strBuilderCondition = new StringBuilder();
            StringBuilder strBuilderHaving = new StringBuilder();

            //近期购买客户前缀参数
            string numberdays = string.Empty;

            //近期购买客户前缀参数
            if (searchPlanCollection["Numberdays"] != null)
            {
                if (searchPlanCollection["Numberdays"].BeginValue != "")
                {
                    numberdays = searchPlanCollection["Numberdays"].BeginValue;
                    DateTime baseDate = Convert.ToDateTime("1970-01-01");
                    // totalDays is the number of whole days from 1970-01-01 to the login date,
                    // which is the longest lookback the filter allows.
                    TimeSpan ts = date - baseDate;
                    int totalDays = ts.Days;
                    int parseNum = 0;
                    try
                    {
                        // A value that doesn't convert leaves parseNum at 0 and jumps to the
                        // catch.
                        parseNum = Convert.ToInt32(numberdays);
                    }
                    catch (Exception)
                    {
                        numberdays = totalDays + "";
                        if (parseNum >= 0)
                        {
                            numberdays = "-" + numberdays;
                        }
                    }

                    // A non-negative entry becomes a negative day offset capped at totalDays; for
                    // example "30" gives "-30", so only vouchers dated no earlier than 30 days
                    // before the login date are kept.
                    if (parseNum >= 0)
                    {
                        if (parseNum > totalDays)
                        {
                            numberdays = totalDays + "";
                        }
                        numberdays = "-" + numberdays;
                    }
                    else
                    {
                        // A negative entry is capped by its absolute value and keeps its minus sign,
                        // so it also looks back from the login date.
                        numberdays = Math.Abs(parseNum) + "";
                        if (Math.Abs(parseNum) > totalDays)
                        {
                            numberdays = totalDays + "";
                        }
                        numberdays = "-" + numberdays;
                    }
                    if (!string.IsNullOrEmpty(numberdays))
                    {
                        try
                        {
                            // The AddDays result is not kept; the call only makes the catch run
                            // when the text is not a valid int or the date would leave the
                            // DateTime range. For text such as "abc", the first catch gives "-N"
                            // with N = totalDays, and the branch above adds another minus. The
                            // conversion here then fails, and this catch restores "-N", so the
                            // filter reaches back to 1970-01-01.
                            date.AddDays(Convert.ToInt32(numberdays));
                        }
                        catch (Exception)
                        {
                            numberdays = totalDays + "";
                            if (parseNum>=0)
                            {
                                numberdays = "-" + numberdays;
                            }
                            
                        }

                        //日期
                        strBuilderCondition.Append(" and head.voucherdate>=dateadd(day, " + numberdays + ", '" + date + "') ");
                    }
                }
            }

            string businessType = string.Empty;
            //单据类型
            if (searchPlanCollection["BusiType.Code"] != null)
            {
                if (searchPlanCollection["BusiType.Code"].BeginValue != "")
                {
                    businessType = searchPlanCollection["BusiType.Code"].BeginValue;

                    #region 未消费客户
                    // Type 01 lists customers with no sales order and 07 customers with no
                    // delivery or invoice in the filtered range. The outer query takes each
                    // customer allowed by the customer permission, except the partner type with
                    // the fixed id. It drops those whose id appears in the {BuyCustomer} result
                    // that is filled in later.
                    if (businessType == "01" || businessType == "07")
                    {
                        strBuilderPart.Append(@"
                        select   customer.id as ID,
                                 customer.code as Code,
                                 customer.name as Name,
                                 saleman.name as SaleMan,
                                 partneraddress.contact as Contact,
                                 partneraddress.mobilephone as MobilePhone,
                                 partneraddress.telephoneno as TelephoneNo,
                                 partneraddress.emailaddr as Email
                        from     aa_partner as customer
                                 left join aa_partneraddress as partneraddress on partneraddress.idpartner = customer.id and partneraddress.isdefaultaddress = 1
                                 left join aa_person as saleman on saleman.id = customer.idsaleman and saleman.issalesman = 1
                        where    customer.[partnertype] != '8e849744-d6f6-4a46-9428-7b438df6be54' " + GetCustomerAuthSql() + @" 
                                    and  not exists   
                                    (
                                        select   id
                                        from   
                                                (
					                                {BuyCustomer}
					                                ) voucher
                                        where customer.id = id
					                    )
                                     ");
                    }
                    #endregion
                }
            }

            //存货分类
            if (searchPlanCollection["Inventory.ID"] != null)
            {
                if (searchPlanCollection["Inventory.ID"].BeginValue != "")
                {
                    // The selected inventory ids are turned into a quoted IN list by ToSqlInList.
                    strBuilderCondition.Append("  and inventory.id in (" + ToSqlInList(searchPlanCollection["Inventory.ID"].BeginValue) + ") ");
                }
            }

            string orderTableName = string.Empty;
            string authSql = string.Empty;
            string totalColumnName = string.Empty;
            //查询是否为null
            if (businessType == "")
            {
                // When no business type is given, it is treated as 00, which reads sales orders.
                businessType = "00";
            }
            // Types 00 and 01 read sales orders and sum discountamount; types 06 and 07 read
            // invoices or deliveries and sum taxamount.
            if (businessType == "00" || businessType == "01")
            {
                orderTableName = "sa_saleorder"; //订单
                totalColumnName = "discountamount";//价税合计

                //销售订单权限拼接  单据权限
                authSql = GetSaleOrderAuthSql();
            }
            else if (businessType == "06" || businessType == "07")
            {
                if (IsDeliveryInvoice)
                {
                    orderTableName = "sa_saleinvoice";//销售发票
                }
                else
                {
                    orderTableName = "sa_saledelivery";//销售发货单
                }
                totalColumnName = "taxamount";//价税合计

                //销售发货单/销售发票权限
                authSql = GetSaleAuthSql();
            }
            //分割获得djlx
            string djlx = orderTableName.Substring(3);

            string condition = string.Empty;
            string havingPrefix = string.Empty;
            //汇总统计条件
            if (searchPlanCollection["Condition"] != null)
            {
                if (searchPlanCollection["Condition"].BeginValue != "")
                {
                    condition = searchPlanCollection["Condition"].BeginValue;
                    string conditionFilter = string.Empty;
                    // Condition codes 00 to 04 map to >=, >, =, <= and <; any other code leaves
                    // conditionFilter empty, so no HAVING clause is written.
                    if (condition == "00")
                    {
                        conditionFilter = ">=";
                    }
                    else if (condition == "01")
                    {
                        conditionFilter = ">";
                    }
                    else if (condition == "02")
                    {
                        conditionFilter = "=";
                    }
                    else if (condition == "03")
                    {
                        conditionFilter = "<=";
                    }
                    else if (condition == "04")
                    {
                        conditionFilter = "<";
                    }


                    // The HAVING clause is written together with the amount below, and only when an
                    // amount is given that parses.
                    if (conditionFilter != "")
                    {
                        // The HAVING clause compares the same sum that the query returns under the
                        // alias taxamount.
                        havingPrefix = " having sum(isnull(detail." + totalColumnName + ",0))" + conditionFilter;
                    }
                }
            }

            string amount=string.Empty;
            //金额
            if (searchPlanCollection["Amount"] != null)
            {
                if (searchPlanCollection["Amount"].BeginValue != "")
                {
                    amount = searchPlanCollection["Amount"].BeginValue;
                    decimal amountValue;
                    // The amount is parsed in the user's culture and rewritten in invariant form,
                    // so "1,234.50" entered under an English culture reaches SQL as 1234.50. Text
                    // that doesn't parse is dropped, and the HAVING clause is dropped with it.
                    if (decimal.TryParse(amount, NumberStyles.Number, CultureInfo.CurrentCulture, out amountValue))
                    {
                        amount = amountValue.ToString(CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        amount = string.Empty;
                    }
                    if (havingPrefix != "" && amount != "")
                    {
                        strBuilderHaving.Append(havingPrefix + amount + " ");
                    }
                }
            }

            #region 按业务员查询
            //按业务员查询           
            if (searchPlanCollection["Person.ID"] != null && businessType != "01" && businessType != "07")
            {
                // The clerk filter is not applied for 01 and 07, so in those cases every customer
                // with a matching voucher counts as a buyer, whoever the clerk is.
                if (searchPlanCollection["Person.ID"].BeginValue != "")
                {
                    strBuilderCondition.Append("  and clerk.id in (" + ToSqlInList(searchPlanCollection["Person.ID"].BeginValue) + ") ");
                }
            }
            #endregion

            //主表中间表拼接
            strBuilder.Append(@"
                select   customer.id as ID,
                         customer.code as Code,
                         customer.name as Name,
                         saleman.name as SaleMan,
                         partneraddress.contact as Contact,
                         partneraddress.mobilephone as MobilePhone,
                         partneraddress.telephoneno as TelephoneNo,
                         partneraddress.emailaddr as Email,
                         sum(isnull(detail.basequantity,0)) as basequantity,
                         sum(isnull(detail." + totalColumnName + @",0)) as taxamount ");

            // The detail table is the head table name plus _b, and its link column is "id" + djlx
            // + "dto". djlx is the table name without its first three characters, so sa_saleorder
            // gives detail.idsaleorderdto = head.id.
            strBuilder.Append(@"
                from     " + orderTableName + @"_b as detail
                         inner join " + orderTableName + @" as head on detail.id" + djlx + "dto = head.id");

                // Customer, contact and salesman come through left joins, while the inner join to
                // aa_inventory keeps only detail rows whose inventory exists; the clerk join feeds
                // the Person.ID filter.
                strBuilder.Append(@"
                         left join aa_partner as customer on head.idcustomer = customer.id
                         left join aa_partneraddress as partneraddress on partneraddress.idpartner = customer.id and partneraddress.isdefaultaddress = 1
                         left join aa_person as saleman on saleman.id = customer.idsaleman and saleman.issalesman = 1
                         left join aa_person as clerk on clerk.id = head.idclerk and clerk.issalesman = 1
                         inner join aa_inventory as inventory on detail.idinventory = inventory.id
            ");

            // Only vouchers whose state equals this fixed id are counted; the date, inventory and
            // clerk fragments follow, then the permission fragment, each starting with "and".
            strBuilder.Append(" where head.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' ");
            strBuilder.Append(strBuilderCondition);
            //权限
            strBuilder.Append(authSql);

            //分组
            strBuilder.Append(@"
                group by customer.id,
                         customer.code,
                         customer.name,
                         saleman.name,
                         partneraddress.contact,
                         partneraddress.mobilephone,
                         partneraddress.telephoneno,
                         partneraddress.emailaddr
                " + strBuilderHaving);


            //算汇总统计中消费客户 
            if (strBuilderPart.Length > 0)
            {
                // Replace changes strBuilderPart in place and returns it, so strBuilder now holds
                // the NOT EXISTS query with the grouped aggregate as its inner table; the HAVING
                // condition therefore decides who counts as a buyer.
                strBuilder = strBuilderPart.Replace("{BuyCustomer}", strBuilder.ToString());
            }
            #endregion

            #region 查询数据
            DBSession session = DBSessionFactory.getDBSession();
            // The full result is loaded into memory; paging happens on the DataTable, not in SQL.
            DataTable dt = session.findDataTable(strBuilder.ToString());
            UFTable result = new UFTable();
            // currentPage is passed on unchanged and is used as a zero-based page index.
            result.DataTable = GetTableByPage(dt, out totalCount, out totalPage, currentPage, pageSize, " Code asc ");
            result.PagePara.TotalCount = totalCount;
            result.PagePara.PerPageSize = pageSize;
            result.PagePara.TotalPageNum = totalPage;
            result.PagePara.CurrentPageNum = currentPage;
            #endregion

            return result;
        }

        /// <summary>
        /// 将逗号分隔的值转换为带引号的IN列表
        /// </summary>
        /// <param name="values">逗号分隔的值</param>
        /// <returns>IN列表</returns>
        private static string ToSqlInList(string values)
        {
            // Each comma-separated part is trimmed of spaces and of surrounding single quotes,
            // empty parts are dropped, and inner quotes are doubled. For example, " a, 'b'
            // ,,O'Neil" gives 'a','b','O''Neil'.
            List<string> items = new List<string>();
            if (values != null)
            {
                foreach (string value in values.Split(','))
                {
                    string item = value.Trim().Trim('\'');
                    if (item.Length > 0)
                    {
                        items.Add("'" + item.Replace("'", "''") + "'");
                    }
                }
            }
            // With no usable part the result is '', so the IN clause stays valid SQL.
            return items.Count > 0 ? string.Join(",", items.ToArray()) : "''";
        }

        /// <summary>
        /// 对查询出的内存表排序并根据页号和页大小截成相应的表
        /// </summary>
        /// <param name="dt">原来datatable，不排序</param>
        /// <param name="totalCount">totalcount，输出参数</param>
        /// <param name="totalPage">总页数，输出参数</param>
        /// <param name="pageIndex">当前页号</param>
        /// <param name="pageSize">每页大小</param>
        /// <param name="orderFields">排序字段</param>
        /// <returns>页表</returns>
        private DataTable GetTableByPage(DataTable dt, out int totalCount, out int totalPage, int pageIndex, int pageSize, string orderFields)
        {
            //pageIndex表示第几页，pageSize表示每页的记录数

            //克隆内存表结构
            DataTable tempDt = dt.Clone();
            //按指定排序获得数据行数组
            DataRow[] drs = dt.Select("", orderFields);

            //填充
            //将数组中的数据转移到克隆出的表中
            for (int i = 0; i < drs.Length; i++)
            {
                // Rows are copied in the order returned by Select, so tempDt ends up sorted by
                // orderFields.
                tempDt.ImportRow(drs[i]);
            }
            //总条数
            totalCount = tempDt.Rows.Count;
            // This check runs after the copy and before pageSize is used as a divisor.
            if (pageSize <= 0)
            {
                throw new Exception("pagesize da yu 0");
            }
            //总页数
            totalPage = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(totalCount * 1.0 / pageSize * 1.0)));
            // For example, 25 rows at size 10 give 3 pages; pageIndex is zero-based and is clamped
            // to 0..totalPage-1, so index 5 becomes 2.
            if (pageIndex < 0)
            {
                pageIndex = 0;
            }
            else if (pageIndex > (totalPage - 1))
            {
                //当无指定起始页大于最大页，设置为页尾
                if (totalPage == 0)
                {
                    pageIndex = 0;
                }
                else
                {
                    pageIndex = totalPage - 1;
                }
            }
            //克隆一个内存表的结构
            DataTable pageTable = tempDt.Clone();

            //起始行的位置，公式为  pageIndex*pageSize
            int startIndex = pageIndex * pageSize;
            //结束行的位置在一页的最大记录数与行数的最小值
            int endIndex = startIndex + pageSize - 1;
            // Clamping endIndex gives the last page only its remainder: page 2 of 25 rows at size
            // 10 copies rows 20 to 24. With no rows, endIndex is -1 and an empty table with the
            // same columns is returned.
            if (endIndex > totalCount - 1)
            {
                endIndex = totalCount - 1;
            }
            //用循环对region中的各行数据从原表中复制到克隆表中
            for (int j = startIndex; j <= endIndex; j++)
            {
                pageTable.ImportRow(tempDt.Rows[j]);
            }
            //返回克隆并装入数据的记录区间
            return pageTable;
        }

        /// <summary>
        /// 获取销售发货单/销售发票权限拼接语句
        /// </summary>
        /// <returns/>
        public string GetSaleAuthSql()
        {
            string strSql = string.Empty;

            Dictionary<string, string> dic = new Dictionary<string, string>();//字段权限列
            // Keys name permission object types and values name the query columns they apply to;
            // the aliases head and detail match the joins in FindPage's query.
            dic["DepartmentDTO"] = "head.iddepartment";
            dic["InventoryDTO"] = "detail.idinventory";
            dic["PersonDTO"] = "head.idclerk";
            dic["PartnerDTO"] = "head.idcustomer";
            dic["ProjectDTO"] = "detail.idproject";
            dic["WarehouseDTO"] = "detail.idwarehouse";
            strSql = GetStrAuthSql(dic);
            // For invoice accounts the object names in the returned fragment are switched from
            // delivery to invoice; this reads the account setting again instead of using
            // IsDeliveryInvoice.
            if ( SASqlHelper.IsInvoiceAccount())
            {
                strSql = strSql.Replace("SaleDelivery.", "SaleInvoice.").Replace("SaleDeliveryDetailDTO.", "SaleInvoiceDetailDTO.");
            }

            return strSql;
        }

        /// <summary>
        /// 获取销售订单权限权
        /// </summary>
        /// <returns/>
        public string GetSaleOrderAuthSql()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();//字段权限列
            dic["DepartmentDTO"] = "head.iddepartment";
            dic["InventoryDTO"] = "detail.idinventory";
            dic["PersonDTO"] = "head.idclerk";
            // The partner permission is given two columns, customer and settlement customer,
            // passed as one comma-separated value.
            dic["PartnerDTO"] = "head.idcustomer,head.idsettleCustomer";
            dic["ProjectDTO"] = "detail.idproject";
            return GetStrAuthSql(dic);
            
        }

        /// <summary>
        /// 获取客户权限权
        /// </summary>
        /// <returns/>
        public string GetCustomerAuthSql()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();//字段权限列
            // Used inside the NOT EXISTS query, where customer is the alias of aa_partner.
            dic["PartnerDTO"] = "customer.id";
            return GetStrAuthSql(dic);

        }

        /// <summary>
        /// 获取权限语句
        /// </summary>
        /// <param name="dic">权限关系集合</param>
        /// <returns/>
        public string GetStrAuthSql(Dictionary<string, string> dic)
        {
            // The UserID of the current session's UserInfo decides which data the fragment allows.
            UserSession userSession = SessionManager.getSession();
            UserInfo userInfo = (UserInfo)userSession["UserInfo"];
            string authStr = SASqlHelper.GetDataAuthSql(userInfo.UserID, dic);
            // The leading "and" lets callers append the fragment directly after an existing WHERE
            // condition.
            return " and " + authStr;
        }

        #endregion
    }
}
