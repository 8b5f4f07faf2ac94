/*
 * Drives a sales-price report page with two grids: the main grid lists delivery-detail rows from
 * the price query service, and grid2 lists unit-price rows for one inventory price id. On a plain
 * first open, Init does not render the report. It answers with a small HTML page that opens the
 * search window and then reloads with FinishSearch=true. Ajax calls that carry source or
 * float-tool parameters extend the shared rowWhereOql text, which GetGridData and FindPage append
 * to SearchSql. CollectControls alone assigns grid2, and Init and InitColumnSet read it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.Voucher.VoucherList;
using Ufida.T.EAP.Domains;
using System.Web.UI.WebControls;
using AjaxPro;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Base.Action;
using Ufida.T.BAP.Util;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using System.Data.SqlClient;
using System.Data;
using System.Web.UI;
using Ufida.T.SA.Report.Interface;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP;

namespace Ufida.T.SA.Report.LANVAVIA
{
    [Ufida.T.BAP.Web.Base.Attribute.ClientObject("Ufida.T.SA.Client.SalePriceSearch")]
    public class SalePriceListController : VoucherListController<IVoucherService<Ufida.T.EAP.Domains.DTO>, Ufida.T.EAP.Domains.DTO>
    {
        /// <summary>
        /// Filled once in the constructor; a failed lookup is swallowed and leaves it null, and the
        /// price-detail, grid and paging methods all call through it.
        /// </summary>
        private ISalePriceDetailListService salePriceQueryService;
        public SalePriceListController()
        {
            try
            {
                // The as-cast yields null when the factory returns an object that does not
                // implement the interface.
                salePriceQueryService = ServiceFactory.getService(typeof(ISalePriceDetailListService)) as ISalePriceDetailListService;
            }
            catch (Exception)
            {

            }
        }
        protected override void InitGrid()
        {
            base.InitGrid();
            // The main grid shows neither a row checkbox column nor a row header.
            Grid.ShowRowCheckBox = false;
            this.Grid.RowHeaderVisible = false;
        }
        protected override void RegisterAjaxMethod()
        {
            base.RegisterAjaxMethod();
            // Registers the precondition manager type for the ajax bridge on this page; the cast
            // requires View to be a Page.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(Ufida.T.BAP.Web.Util.PagePreConditionManager), (Page)this.View);
        }

        protected override void RegisterClientEvent()
        {
            // After the base events, a startup script built from the manager's onBeforeCreateTab
            // template is added under that key.
            base.RegisterClientEvent();
            ((Page)View).ClientScript.RegisterStartupScript(typeof(Page), "onBeforeCreateTab", Ufida.T.BAP.Web.Util.PagePreConditionManager.OnbeforcreatetabTemplate, true);
        }

        private TongGrid grid2;
        public HiddenField selectId;
        public HiddenField selectRowId;
        /// <summary>
        /// The setter is internal, so only this assembly can replace the grid; CollectControls
        /// writes the field directly.
        /// </summary>
        public TongGrid Grid2
        {
            get
            {
                return grid2;
            }
            internal set
            {
                grid2 = value;
            }
        }
        public bool IsClickPriceDetail;
        private String id = String.Empty;
        /// <summary>
        /// Set from ajax data and then used to build the customer condition added to rowWhereOql.
        /// </summary>
        public String partnerID;
        /// <summary>
        /// Starts as the always-true " 1=1 " so each filter can be appended as " and ..." and the
        /// result stays valid with no filters; a partner C01 gives " 1=1  and
        /// SaleDelivery.idcustomer='C01'".
        /// </summary>
        private String rowWhereOql = " 1=1 ";

        protected override void CollectControls(Dictionary<string, System.Web.UI.Control> viewControls)
        {
            base.CollectControls(viewControls);
            // Each control is read only when its key exists, and the as-cast gives null for a
            // wrong control type, so absent controls leave the fields null.
            if (viewControls.ContainsKey("grid2"))
            {
                grid2 = viewControls["grid2"] as TongGrid;
            }
            if (viewControls.ContainsKey("selectId"))
            {
                selectId = viewControls["selectId"] as HiddenField;
            }
            if (viewControls.ContainsKey("selectRowId"))
            {
                selectRowId = viewControls["selectRowId"] as HiddenField;
            }

        }


        protected override void Init(Ufida.T.BAP.Web.Base.ControllerContext context)
        {
            base.Init(context);
            if (context.View != null)
            {
                grid2.ShowRowCheckBox = false;
                Grid.ShowRowCheckBox = false;

                Page viewPage = (Page)context.View;
                // A missing or empty FinishSearch counts as false; otherwise the text must parse
                // as a Boolean such as "true" or "True".
                bool canShowReportData = (!string.IsNullOrEmpty(viewPage.Request.QueryString["FinishSearch"]) && Convert.ToBoolean(viewPage.Request.QueryString["FinishSearch"].ToString()));
                bool isFloatTool = !string.IsNullOrEmpty(viewPage.Request.QueryString["FloatTool"]) && Convert.ToBoolean(viewPage.Request.QueryString["FloatTool"].ToString());
                // Only a direct open gets the search-window page: no finished search, no float
                // tool and no FromSourceName.
                if (!isFloatTool && !canShowReportData && string.IsNullOrEmpty(viewPage.Request.QueryString["FromSourceName"]))
                {
                    try
                    {

                        string url = "SA/SalePriceQuery/SalePriceDetailRpt.aspx";

                        // Stores the URL from the report path onward; if the path is absent,
                        // IndexOf gives -1, Substring throws, and the general catch below leaves
                        // the normal page to render.
                        int index = Request.RawUrl.IndexOf(url);
                        Session["AA5020_LastUrl"] = Request.RawUrl.Substring(index);
                        //启动过滤框的JS脚本
                        String js = @"
                        <html><head>
                        <link type='text/css' rel='stylesheet' href='../../App_Themes/{Skin}/common.css'></link>
                        <script type='text/javascript' src='../../JS/Challenger.js'></script>
                        <script type='text/javascript' src='../../BAPView/js/Bap.js'></script>
                        <script type='text/javascript' src='../../BAPView/js/Bap-vsdoc.js'></script>
                        <script type='text/javascript'>
                        (function(){
                            if(document.readyState == 'complete'){
                            var url = '{SearchUrl}';
                            TWindow.Open({ID:'searchWindow',Url:url,Title:'{Title}',Width:480,Height:485,Modal:true,Cancel:top.onclosetab});
                            }else
                            {window.setTimeout(arguments.callee,0);}
                        }
                        )();
                        function OpenReportTimeout(){window.setTimeout(openreport,10);}
                        function openreport()
                        {TWindow.GetActiveWindow().Hide();TWindow.GetActiveWindow().PageContainer.src ='about:blank';
                        TWindow.GetActiveWindow().PageContainer.parentNode.parentNode.innerHTML='';
                            var url = location.href;
                            if(!/FinishSearch=true/i.test(url)){url += '&FinishSearch=true';}if(!/IsSearched=true/i.test(url)){ url += '&IsSearched=true';}
                            window.src ='about:blank';
                        TWindow=null;window.location.href = url;}
                    </script>
                    </head><body><script type='text/javascript'>document.oncontextmenu=function(){event.returnValue=false;};
                    document.onkeydown = function(){if(event.keyCode==27){if(top.onclosetab) top.onclosetab();}}</script></body></html>";

                        // The script polls with setTimeout until readyState is complete and then
                        // opens a 480 by 485 modal search window. Its openreport function clears
                        // that window and reloads the current URL with FinishSearch=true and
                        // IsSearched=true, so the check above passes on the next request.
                        String title = context.View.GetGlobalResourceObject("SA", "ClientTip_Common_SEARCH_REPORT").ToString();
                        String skin = Ufida.T.BAP.Util.SessionStateManager.GetSession<String>("Skin");
                        String searchUrl = "../../BAPView/Search.aspx?sysId=SA&mId=AA5020&pId=voucherSearchView";

                        // Fills the three placeholders in the script; the title comes from the SA
                        // resource file and the skin from the session.
                        js = js.Replace("{Skin}", skin).Replace("{SearchUrl}", searchUrl).Replace("{Title}", title);
                        // Clear drops anything already buffered, so the client receives only the
                        // script page, and End stops the request before the report grid is
                        // produced.
                        viewPage.Response.Clear();
                        viewPage.Response.Write(js);
                        viewPage.Response.End();
                    }
                    // Response.End's abort ends the page: Mono may not raise it again after a catch that swallows it, and keeps it pending on the thread
                    catch (System.Threading.ThreadAbortException) { throw; }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        protected override void InitColumnSet()
        {
            base.InitColumnSet();
            // Two permission checks under AA1022 decide whether the LatestCost and invSCost fields
            // are displayed in the SaleUnitPrice column set; grid2's columns are then built from
            // that set for the current user.
            bool isShowLatestCost = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "LatestCost");
            bool isShowInvSCost = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "InvSCost");
            ColumnSetHelp.SetColumnSetFieldDisplayValue("SaleUnitPrice", "Inventory.LatestCost", isShowLatestCost);
            ColumnSetHelp.SetColumnSetFieldDisplayValue("SaleUnitPrice", "Inventory.invSCost", isShowInvSCost);
            ColumnSetHelp.SetGridColumns(grid2, UserInfo.UserName, "", "SaleUnitPrice", "", "", BusinessCode);
        }

        /// <summary>
        /// "PriceDetail" returns a table at once; every other action may first narrow rowWhereOql
        /// and then always goes on to the base handler.
        /// </summary>
        public override ResponseData ExecuteAjaxActionInternal(string action, Dictionary<string, object> data)
        {
            if (action != null)
            {
                UFTable table = null;
                if (action == "PriceDetail")
                {
                    string id = data["id"].ToString();
                    string bizCode = data["bizCode"].ToString();
                    String selectedFields = ColumnSetHelp.GetSelectFieldsByColumnSet("InventoryPriceDTO", "SaleUnitPrice", bizCode);
                    // An empty id skips the service call, and a null result is replaced, so the
                    // client always receives a table, possibly empty.
                    if (!string.IsNullOrEmpty(id))
                    {
                        table = this.salePriceQueryService.GetInventoryUnitPriceTable(UserInfo.UserID, selectedFields, id, "");
                    }
                    if (table == null)
                    {
                        table = new UFTable();
                    }
                    return new ResponseData() { Data = table };
                }
                else if (data.ContainsKey("FromSourceName") && data.ContainsKey("partnerID") && !data.ContainsKey("FinishSearch") && data["SearchStyle"].ToString() != "Simple")
                {
                    this.partnerID = data["partnerID"].ToString();
                    // The texts "undefined" and "null" from the client count as no partner; single
                    // quotes are doubled inside the literal, so O'Neil becomes O''Neil.
                    if (!string.IsNullOrEmpty(this.partnerID) && this.partnerID != "undefined" && this.partnerID != "null")
                    {
                        this.rowWhereOql += " and SaleDelivery.idcustomer='" + this.partnerID.Replace("'", "''") + "'";
                    }
                    if (data["FromSourceName"].ToString() == "CustomerCentre")
                    {
                        DateTime dt1 = DateTime.Now;
                        String dateStart, dateEnd;
                        //对日期的处理
                        dateStart = dt1.AddDays(-dt1.Day + 1).ToString("yyyy-MM-dd");
                        dateEnd = dt1.AddMonths(1).AddDays(-dt1.AddMonths(1).Day).ToString("yyyy-MM-dd HH:mm:ss");
                        this.rowWhereOql += " and SaleDelivery.VoucherDate >= '" + dateStart + "' and SaleDelivery.VoucherDate <= '" + dateEnd + "'";
                    }
                }
                // Float-tool requests add one equality condition for each non-empty field, each
                // value with its quotes doubled, against the column written in the condition.
                if (data.ContainsKey("FloatTool") && data.ContainsKey("SearchStyle") && data["SearchStyle"].ToString() != "Simple" && !data.ContainsKey("FinishSearch") && data["FloatTool"].ToString() == "true")
                {

                    string partnerCode = data["partnerCode"].ToString();
                    String deptId = data["deptId"].ToString();
                    string clerkCode = data["clerkCode"].ToString();
                    String warehouseId = data["warehouseId"].ToString();
                    String invCode = data["invCode"].ToString();

                    if (!string.IsNullOrEmpty(invCode))
                    {
                        rowWhereOql += " and (Inventory.Code='" + invCode.Replace("'", "''") + "')";
                    }
                    // A partner code containing "PS-" is discarded, so no customer condition is
                    // added for it.
                    if (partnerCode.Contains("PS-"))
                    {
                        partnerCode = null;
                    }
                    if (!string.IsNullOrEmpty(partnerCode))
                    {
                        rowWhereOql += " and (SaleDelivery.Customer.Code='" + partnerCode.Replace("'", "''") + "')";
                    }
                    if (!string.IsNullOrEmpty(deptId))
                    {
                        rowWhereOql += " and (SaleDelivery.Department.Name ='" + deptId.Replace("'", "''") + "')";
                    }
                    if (!string.IsNullOrEmpty(clerkCode))
                    {
                        rowWhereOql += " and (SaleDelivery.Clerk.Name='" + clerkCode.Replace("'", "''") + "')";
                    }
                    if (!string.IsNullOrEmpty(warehouseId))
                    {
                        rowWhereOql += " and (Warehouse.id='" + warehouseId.Replace("'", "''") + "')";
                    }
                }
            }
            // Reached by every action except PriceDetail, with rowWhereOql already extended by any
            // branch above.
            return base.ExecuteAjaxActionInternal(action, data);
        }

        /// <summary>
        /// Handles PriceDetail like ExecuteAjaxActionInternal but reads from the request context,
        /// and any other action gets an empty table. id and bizCode are read before the action is
        /// checked, so a missing key throws, and any exception hands the request to the base
        /// handler.
        /// </summary>
        protected override void ExecuteAjaxAction(AjaxActionContext ctx)
        {

            try
            {
                if (ctx.RequestData["action"] != null)
                {
                    String id = ctx.RequestData["id"].ToString();
                    String action = ctx.RequestData["action"].ToString();
                    String bizCode = ctx.RequestData["bizCode"].ToString();
                    UFTable table = null;
                    if (action == "PriceDetail")
                    {
                        String selectedFields = ColumnSetHelp.GetSelectFieldsByColumnSet("InventoryPriceDTO", "SaleUnitPrice", bizCode);
                        if (!string.IsNullOrEmpty(id))
                        {
                            table = this.salePriceQueryService.GetInventoryUnitPriceTable(UserInfo.UserID, selectedFields, id, "");
                        }
                    }
                    if (table == null)
                    {
                        table = new UFTable();
                    }
                    ctx.ResponseData = new ResponseData();
                    ctx.ResponseData.Data = table;
                }
            }
            catch (Exception)
            {
                base.ExecuteAjaxAction(ctx);
            }

        }
        protected override void ExecuteAction(ActionContext ctx)
        {
            base.ExecuteAction(ctx);
            // Overrides whatever style the base action set, so later work sees the advanced search
            // style.
            this.searchStyle = "Advanced";
        }
        protected override UFTable GetGridData()
        {
            UFTable dataTable = null;
            String selectedFields = ColumnSetHelp.GetSelectFieldsByColumnSet("SaleDeliveryDetailDTO", "SalePriceDetail", BusinessCode);
            String sortClause = ColumnSetHelp.GetSortClauseFromColumnSet(UserInfo.UserName, "SalePriceDetail");
            // SearchSql itself is reassigned, so the text with the appended condition is what
            // later reads of SearchSql return; "X" becomes "X and  1=1 " when no filter was added.
            SearchSql = SearchSql + " and " + rowWhereOql;
            dataTable = this.salePriceQueryService.GetDeliveryDetailTable(UserInfo.UserName, selectedFields, SearchSql, sortClause);
            if (dataTable == null)
            {
                dataTable = new UFTable();
            }
            else
            {
                // TotalCount is the row count of the whole returned table, since this path does
                // not page.
                TotalCount = dataTable.DataTable.Rows.Count;
            }
            return dataTable;
        }

        /// <summary>
        /// Builds fields and sort order from the SalePriceDetail column set and lets the service
        /// page by PageIndex and PageSize, filling TotalCount and TotalPage through out parameters.
        /// </summary>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            UFTable dataTable = null;
            String Fields = ColumnSetHelp.GetSelectFieldsByColumnSet("SaleDeliveryDetailDTO", "SalePriceDetail", BusinessCode);
            String sortClause = ColumnSetHelp.GetSortClauseFromColumnSet(UserInfo.UserName, "SalePriceDetail");
            // Appends rowWhereOql to SearchSql in the same way as GetGridData.
            SearchSql = SearchSql + " and " + rowWhereOql;
            dataTable = this.salePriceQueryService.FindPage(out TotalCount, out TotalPage, SearchSql, PageIndex, PageSize, Fields, sortClause, string.Empty);
            if (dataTable == null)
            {
                dataTable = new UFTable();
            }
            return dataTable;
        }

        protected override void ImportJsFile()
        {
            // Adds the resource scripts first and the page script last, after the base files.
            base.ImportJsFile();
            this.AddJsFile("SA/Js/SA-resx.js");
            this.AddJsFile("UA/JS/SCM-resx.js");
            this.AddJsFile("SA/SalePriceQuery/Js/SalePriceList.js");
        }

        /// <summary>
        /// 判断是否启用发票结算
        /// </summary>
        /// <returns></returns>
        public bool IsInvoiceAccount()
        {
            // Returns true only when the SAAccount option value is the text "0"; any other value
            // gives false.
            IAccountOptionService accountOptionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            var dtoMT = accountOptionService.GetAccountInfo("", "SAAccount");
            //是否启用发票结算
            if (dtoMT.Value == "0")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 绑定价格账簿（单价）子表
        /// </summary>
        /// <param name="id">存货价格标识</param>
        private void BindPriceDetail(string id)
        {
            // Binds grid2 on the server instead of returning data to the client; an empty id or
            // null result binds an empty table, clearing the grid.
            String selectedFields = ColumnSetHelp.GetSelectFieldsByColumnSet("InventoryPriceDTO", "SaleUnitPrice", BusinessCode);
            UFTable table = null;
            if (!string.IsNullOrEmpty(id))
            {
                table = this.salePriceQueryService.GetInventoryUnitPriceTable(UserInfo.UserName, selectedFields, id, "");
            }
            if (table == null)
            {
                table = new UFTable();
            }
            this.grid2.DataSource = table.DataTable;
            this.grid2.DataBind();
        }
    }
}
