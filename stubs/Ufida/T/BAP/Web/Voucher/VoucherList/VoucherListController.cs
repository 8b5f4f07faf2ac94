// Stand-in for the platform's voucher list controller (Ufida.T.BAP.Web.Voucher.VoucherList.VoucherListController<TService, TDTO>):
// the list's grid, paging and search SQL, the steps the page runs (Init, InitControl, InitGrid, InitColumnSet, InitSearchSql,
// CollectControls, GetGridData, the posted and ajax actions), and the view it writes to. Execute runs the steps over the view's
// controls with the filters of the search its view set names, and shows the page of rows it finds in the view's grid.
using System.Collections.Generic;
using System.Web.UI;
using Ufida.T.BAP.Web.Base.Action;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Data;

namespace Ufida.T.BAP.Web.Voucher.VoucherList
{
    public class VoucherListController<TService, TDTO> : Ufida.T.BAP.Web.Base.IController
    {
        /// <summary>The menu code of the list.</summary>
        public string BusinessCode { get; set; }
        protected string searchStyle;
        public Ufida.T.BAP.Web.Report.SearchManager SearchManager { get; set; } = new Ufida.T.BAP.Web.Report.SearchManager();
        public Ufida.T.EAP.DataStruct.Context.UserInfo UserInfo { get { return Ufida.T.BAP.Base.BusinessContext.Current.UserInfo; } }
        public System.Web.HttpRequest Request { get { return System.Web.HttpContext.Current == null ? null : System.Web.HttpContext.Current.Request; } }
        public System.Web.SessionState.HttpSessionState Session { get { return System.Web.HttpContext.Current == null ? null : System.Web.HttpContext.Current.Session; } }
        /// <summary>A query string value of the request, null outside a request.</summary>
        protected string GetQueryString(string name)
        {
            return Request == null ? null : Request.QueryString[name];
        }
        public VoucherListController()
        {
            JsFiles = new List<string>();
            PageIndex = 1;
            PageSize = 20;
        }

        public Page View { get; set; }
        public string Action { get; set; }
        public string RawUrl { get; set; }
        public Ufida.T.EAP.WebControls.Grid.TongGrid Grid { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalCount;
        public int TotalPage;
        public string SearchSql { get; set; }
        public List<string> JsFiles { get; private set; }

        protected void AddJsFile(string path)
        {
            JsFiles.Add(path);
        }

        protected virtual void Init(Ufida.T.BAP.Web.Base.ControllerContext context)
        {
        }

        /// <summary>Runs the list's steps over the view (its filters and search SQL the user's current plan of the view's search) and
        /// binds the page of rows to the grid.</summary>
        public void Execute(Ufida.T.BAP.Web.Base.ControllerContext context)
        {
            View = context.View;
            CollectControls(context.ViewControls);
            Init(context);
            string searchName;
            SearchSql = "1=1";
            if (context.Parameters.TryGetValue(Ufida.T.BAP.Web.Base.ControllerContext.SearchNameParameter, out searchName))
            {
                SearchManager.SearchName = searchName;
                var service = (Ufida.T.EAP.QueryExt.Interface.ISearchService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.QueryExt.Interface.ISearchService));
                var plan = service.GetCurrentSearchPlan(searchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle.common, Ufida.T.BAP.Base.Util.LoginInfoHelper.GetUserID());
                SearchManager.BindSearchPlan(plan);
                SearchSql += service.GetSearchPlanSQLWhere(plan);
            }
            InitControl();
            InitGrid();
            InitColumnSet();
            InitSearchSql();
            ImportJsFile();
            RegisterClientEvent();
            RegisterAjaxMethod();
            UFTable rows = GetGridData() ?? FindPage(null, SearchSql);
            if (Grid != null && rows != null)
                Grid.DataSource = rows.DataTable;
        }

        protected virtual void InitControl()
        {
        }

        protected virtual void InitGrid()
        {
        }

        protected virtual void InitColumnSet()
        {
        }

        protected virtual void InitSearchSql()
        {
        }

        protected virtual void RegisterClientEvent()
        {
        }

        protected virtual void RegisterAjaxMethod()
        {
        }

        protected virtual void ImportJsFile()
        {
        }

        /// <summary>The view's grid.</summary>
        protected virtual void CollectControls(Dictionary<string, Control> viewControls)
        {
            Control grid;
            if (viewControls.TryGetValue("grid", out grid))
                Grid = grid as Ufida.T.EAP.WebControls.Grid.TongGrid;
        }

        protected virtual UFTable GetGridData()
        {
            return null;
        }

        public virtual UFTable FindPage(string selectedFields, string whereOql)
        {
            return null;
        }

        protected virtual void ExecuteAction(ActionContext ctx)
        {
        }

        protected virtual void ExecuteAjaxAction(AjaxActionContext ctx)
        {
        }

        public virtual ResponseData ExecuteAjaxActionInternal(string action, Dictionary<string, object> data)
        {
            return new ResponseData();
        }
    }
}
