/*
 * Builds the extra WHERE condition for a current-stock report from filter objects left in the
 * session under the name given by the "SessionName" query value. GetUserDefinedInfo returns it as
 * "lcWhere": a QueryParamDTO array goes through TransferDTOtoSql, which joins each entry's
 * conditions with "and" and the entries with "or", and any other object goes to the
 * IGetCurrentStockWhereSql service. When marketing organs are managed, a condition on
 * CurrentStock.idmarketingOrgan is appended. SetSpecialReportColumn and the private search handler
 * write or clear a marker in the saved "ST_CurrentStockRpt" solution, which InitColumn checks.
 * SetDTOSessionNull lets client script drop the session entry.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.ReportModel;
using Ufida.T.ST.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.DTO;
using ReportSolution = Ufida.T.EAP.ReportModel.ReportSolution;
using Ufida.T.EAP.Aop;
using AjaxPro;
using System.Web;
using Ufida.T.SM.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.UA.CurrentStockQuery.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.ST.Interface;
using Ufida.T.LANVAVIA.UA;

namespace Ufida.T.ST.Report.LANVAVIA
{
    class CurrentStockRpt : ReportWithSimpleSearch
    {
        /// <summary>
        /// Resolved once per controller instance and used only for session objects that are not
        /// QueryParamDTO arrays.
        /// </summary>
        IGetCurrentStockWhereSql currentStockService = ServiceFactory.getService(typeof(IGetCurrentStockWhereSql)) as IGetCurrentStockWhereSql;
        /// <summary>
        /// Marketing organ ID written into the SQL. It stays empty unless GetUserDefinedInfo finds
        /// a session object while marketing organs are managed.
        /// </summary>
        private string marketingOrgan = "";
        /// <summary>
        /// Read from ICommonOfStock when the controller is created, so a settings change affects
        /// only later instances.
        /// </summary>
        private bool isHaveMarketingOrgan = (ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock).IsMarketingOrganManaged();
        /// <summary>
        /// Returns true on every request.
        /// </summary>
        protected override bool ReportSolutionChange
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns an empty UserDefinedInfo when the query string has no SessionName or the session
        /// slot is empty. Otherwise the result holds exactly one "lcWhere" entry.
        /// </summary>
        public override UserDefinedInfo GetUserDefinedInfo()
        {
            UserDefinedInfo info = new UserDefinedInfo();
            if (!string.IsNullOrEmpty(Context.QueryString["SessionName"]))
            {
                object sessionobj = null;
                // A non-empty IsSearched value clears the stored filter first. The next check then
                // finds nothing, and no "lcWhere" is added.
                if (!string.IsNullOrEmpty(Context.QueryString["IsSearched"]))
                {
                    HttpContext.Current.Session[Context.QueryString["SessionName"]] = null;
                }
                if (HttpContext.Current.Session[Context.QueryString["SessionName"]] != null)
                {
                    sessionobj = HttpContext.Current.Session[Context.QueryString["SessionName"]];
                    if (isHaveMarketingOrgan)
                    {
                        // A missing IdmarketingOrgan, or a value of four characters or fewer,
                        // falls back to the fixed GUID that ExpiredRptController also compares
                        // against. For example, "" or "null" gives that GUID, while a full GUID
                        // string is used as given.
                        if (Context.QueryString["IdmarketingOrgan"] == null)
                        {
                            marketingOrgan = "4AD74463-E871-4DC1-BEB0-6E6EAA0A6386";
                        }
                        else
                        {
                            marketingOrgan = Context.QueryString["IdmarketingOrgan"].ToString();
                            if (marketingOrgan.Length <= 4)
                            {
                                marketingOrgan = "4AD74463-E871-4DC1-BEB0-6E6EAA0A6386";
                            }
                        }
                    }
                }
                // The type test decides the route. Any other non-null object is passed on with an
                // "as" cast, so one that is not a Ufida.T.EAP.Domains.DTO reaches the service as
                // null.
                if (sessionobj != null && sessionobj is QueryParamDTO[])
                {
                    if (isHaveMarketingOrgan)//增加营销组织的权限判断
                    {
                        // TransferDTOtoSql wraps its OR-groups in parentheses, so this "and"
                        // applies to every group. Quotes in the organ ID are doubled so the value
                        // stays inside its literal.
                        info.Add("lcWhere", TransferDTOtoSql(sessionobj as QueryParamDTO[]) + " and CurrentStock.idmarketingOrgan='" + marketingOrgan.Replace("'", "''") + "' ");
                    }
                    else
                    {
                        info.Add("lcWhere",TransferDTOtoSql(sessionobj as QueryParamDTO[]));
                    }
                }
                else if (sessionobj != null)
                {
                    info.Add("lcWhere", currentStockService.GetCurrentStockWhereSql(sessionobj as Ufida.T.EAP.Domains.DTO));
                }
            }
            return info;
        }

        /// <summary>
        /// Turns each non-null DTO into one AND-group and joins the groups with "or" inside a
        /// single pair of parentheses. SQL binds "and" tighter than "or", so the groups need no
        /// brackets of their own. For example, entry one with Idinventory X and Batch B plus entry
        /// two with no values gives "( (Inventory.ID = 'X' ) and  CurrentStock.Batch = 'B'  or  1=1
        /// )", which matches every row.
        /// </summary>
        private string TransferDTOtoSql(QueryParamDTO[] queryParamList)
        {
            List<string> lstWhere = new List<string>();
            foreach (QueryParamDTO qDTO in queryParamList)
            {
                // Null entries are skipped and add no group.
                if (qDTO != null)
                {
                    List<string> curWhere = new List<string>();
                    //1.存货ID
                    if (null != qDTO.Idinventory)
                    {
                        // Each value is inserted as a quoted literal with single quotes doubled.
                        // The same rule holds for all the conditions below.
                        curWhere.Add(" (Inventory.ID = '" + qDTO.Idinventory.ToString().Replace("'", "''") + "' )");
                    }
                    //增加条件自由项0--自由项9
                    if (null != qDTO.GetFieldValue("FreeItem0") && qDTO.GetFieldValue("FreeItem0").ToString() != "")
                    {
                        // FreeItem0 to FreeItem9 each add an equality only when the field value is
                        // non-null and its text is not empty.
                        curWhere.Add(" CurrentStock.FreeItem0 = '" + qDTO.GetFieldValue("FreeItem0").ToString().Replace("'", "''") + "' ");
                    }
                    if (null != qDTO.GetFieldValue("FreeItem1") && qDTO.GetFieldValue("FreeItem1").ToString() != "")
                    {
                        curWhere.Add(" CurrentStock.FreeItem1 = '" + qDTO.GetFieldValue("FreeItem1").ToString().Replace("'", "''") + "' ");
                    }
                    if (null != qDTO.GetFieldValue("FreeItem2") && qDTO.GetFieldValue("FreeItem2").ToString() != "")
                    {
                        curWhere.Add(" CurrentStock.FreeItem2 = '" + qDTO.GetFieldValue("FreeItem2").ToString().Replace("'", "''") + "' ");
                    }
                    if (null != qDTO.GetFieldValue("FreeItem3") && qDTO.GetFieldValue("FreeItem3").ToString() != "")
                    {
                        curWhere.Add(" CurrentStock.FreeItem3 = '" + qDTO.GetFieldValue("FreeItem3").ToString().Replace("'", "''") + "' ");
                    }
                    if (null != qDTO.GetFieldValue("FreeItem4") && qDTO.GetFieldValue("FreeItem4").ToString() != "")
                    {
                        curWhere.Add(" CurrentStock.FreeItem4 = '" + qDTO.GetFieldValue("FreeItem4").ToString().Replace("'", "''") + "' ");
                    }
                    if (null != qDTO.GetFieldValue("FreeItem5") && qDTO.GetFieldValue("FreeItem5").ToString() != "")
                    {
                        curWhere.Add(" CurrentStock.FreeItem5 = '" + qDTO.GetFieldValue("FreeItem5").ToString().Replace("'", "''") + "' ");
                    }
                    if (null != qDTO.GetFieldValue("FreeItem6") && qDTO.GetFieldValue("FreeItem6").ToString() != "")
                    {
                        curWhere.Add(" CurrentStock.FreeItem6 = '" + qDTO.GetFieldValue("FreeItem6").ToString().Replace("'", "''") + "' ");
                    }
                    if (null != qDTO.GetFieldValue("FreeItem7") && qDTO.GetFieldValue("FreeItem7").ToString() != "")
                    {
                        curWhere.Add(" CurrentStock.FreeItem7 = '" + qDTO.GetFieldValue("FreeItem7").ToString().Replace("'", "''") + "' ");
                    }
                    if (null != qDTO.GetFieldValue("FreeItem8") && qDTO.GetFieldValue("FreeItem8").ToString() != "")
                    {
                        curWhere.Add(" CurrentStock.FreeItem8 = '" + qDTO.GetFieldValue("FreeItem8").ToString().Replace("'", "''") + "' ");
                    }
                    if (null != qDTO.GetFieldValue("FreeItem9") && qDTO.GetFieldValue("FreeItem9").ToString() != "")
                    {
                        curWhere.Add(" CurrentStock.FreeItem9 = '" + qDTO.GetFieldValue("FreeItem9").ToString().Replace("'", "''") + "' ");
                    }
                    //2.仓库ID
                    if (null != qDTO.Idwarehouse && qDTO.Idwarehouse.ToString().Trim().Length > 0)
                    {
                        // The warehouse value is a comma-separated list. Each item is trimmed and
                        // quoted, so " a , b" becomes 'a','b', and an empty item such as the one
                        // in "a,,b" yields ''.
                        string[] wlist = qDTO.Idwarehouse.ToString().Trim().Split(',');
                        string wql = "";
                        foreach (string wc in wlist)
                        {
                            if (wql.Length > 0)
                            {
                                wql = wql + ",'" + wc.Trim().Replace("'", "''") + "'";
                            }
                            else
                            {
                                wql = "'" + wc.Trim().Replace("'", "''") + "'";
                            }

                        }
                        // Warehouse.ID is cast to text and null becomes '', so the comparison with
                        // the quoted list is done as strings.
                        curWhere.Add(" ( isnull(cast(Warehouse.ID as varchar(2000)),'') " + " " + " in (" + wql + ")" + " " + " " + " ) ");
                    }
                    //3.批号
                    if (!string.IsNullOrEmpty(qDTO.Batch))
                    {
                        // Batch is used only when it is neither null nor empty.
                        curWhere.Add(" CurrentStock.Batch = '" + qDTO.Batch.ToString().Replace("'", "''") + "' ");
                    }
                    //4.效期日期
                    if (qDTO.ExpiryDate != DateTime.MinValue)
                    {
                        DateTime time = qDTO.ExpiryDate;
                        // Dates in year 1900 or earlier are also ignored. Only the date part is
                        // used, so the literal always ends in 00:00:00 and is compared with "=".
                        if (time.Year > 1900)
                        {
                            //时间为minvalue,不能加到whereSql
                            curWhere.Add(" CurrentStock.ExpiryDate = " + "'" + qDTO.ExpiryDate.Date.ToString("yyyy-MM-dd HH:mm:ss") + "'");
                        }
                    }
                    //5.生产日期
                    if (qDTO.ProductionDate != DateTime.MinValue)
                    {
                        // Follows the same rules as the expiry date: ignored at MinValue or in
                        // year 1900 and earlier, with the time part dropped.
                        DateTime time = qDTO.ProductionDate;
                        if (time.Year > 1900)
                        {
                            curWhere.Add(" CurrentStock.ProductionDate = " + "'" + qDTO.ProductionDate.Date.ToString("yyyy-MM-dd HH:mm:ss") + "'");
                        }
                    }
                    // A DTO with no usable values still adds an always-true group, which makes the
                    // whole OR match all rows.
                    if (curWhere.Count == 0)
                    {
                        curWhere.Add(" 1=1 ");
                    }
                    lstWhere.Add(string.Join(" and ", curWhere.ToArray()));
                }
            }
            // An empty array, or one holding only nulls, throws instead of returning an empty
            // condition.
            if (lstWhere.Count != 0)
            {
                return "(" + string.Join(" or ", lstWhere.ToArray()) + ")";
            }
            else
            {
                throw new Exception("拼现存量sql出错");
            }
        }
        /// <summary>
        /// Returns at once when the current solution carries the marker that SetSpecialReportColumn
        /// writes. The method has no other steps.
        /// </summary>
        public override void InitColumn()
        {
            //**仅查看报表时候调用 设置排序后 保留排序的信息
            if (this.Context.ReportSolution.Userdefined == "EapReport_Userdefined:NoClear;ReportColumnClick")
            {
                return;
            }
        }

        /// <summary>
        /// Clears the marker in both the in-memory solution and the logged-in user's stored
        /// "ST_CurrentStockRpt" solution, then saves it. A later InitColumn call then no longer
        /// takes the early return.
        /// </summary>
        private void CurrentStockRpt_Pre_SearchBtnClick(object sender, EventArgs e)
        {
            string solutionCode = "ST_CurrentStockRpt";
            object userId = Ufida.T.BAP.Util.LoginInfoHelper.GetUserID();
            IReportService ircBackServices = ServiceFactory.getService(typeof(IReportService)) as IReportService;
            ReportSolution rs = TReportControler.GetReportSolutionFromName(solutionCode, userId);
            this.Context.ReportSolution.Userdefined = "";
            rs.Userdefined = "";
            ircBackServices.EditReportSolution(rs);
        }
        /// <summary>
        /// 在查看报表时如果点击排序，则不进行默认的列值过滤
        /// </summary>
        /// <param name="urlInfo"></param>
        public void SetSpecialReportColumn(Ufida.T.LANVAVIA.Util.UrlInfo urlInfo)
        {
            // Loads the user's saved "ST_CurrentStockRpt" solution, sets the marker tested in
            // InitColumn, and saves it through IReportService. The current Context solution is not
            // changed here.
            string solutionCode = "ST_CurrentStockRpt";
            object userId = Ufida.T.BAP.Util.LoginInfoHelper.GetUserID();
            IReportService ircBackServices = ServiceFactory.getService(typeof(IReportService)) as IReportService;
            ReportSolution rs = TReportControler.GetReportSolutionFromName(solutionCode, userId);
            rs.Userdefined = "EapReport_Userdefined:NoClear;ReportColumnClick";
            ircBackServices.EditReportSolution(rs);
        }

        /// <summary>
        /// Exposed to client script through AjaxPro. Clearing the slot means the next
        /// GetUserDefinedInfo adds no "lcWhere".
        /// </summary>
        [AjaxMethod]
        public void SetDTOSessionNull()
        {
            HttpContext.Current.Session[Context.QueryString["SessionName"]] = null;
        }
        protected override void AddAndSetReportParameterDefine()
        {
            base.AddAndSetReportParameterDefine();
            // The default keeps its single quotes inside the string, while a value from the query
            // string is passed as it is.
            string sessionName = "'fromreport'";
            if (!string.IsNullOrEmpty(Context.QueryString["SessionName"]))
            {
                sessionName = Context.QueryString["SessionName"];
            }
            // Makes the session name available to the report as the string parameter
            // "sessionname".
            this.Context.ReportHelper.AddParameterDefinition("sessionname", sessionName, TDataType.String);
        }
    }
}
