// Stand-in for the platform's voucher list controller (Ufida.T.BAP.Web.Voucher.VoucherList.VoucherListController<TService, TDTO>):
// the list's grid, paging and search SQL, the steps the page runs (Init, InitControl, InitGrid, InitColumnSet, InitSearchSql,
// CollectControls, GetGridData, the posted and ajax actions), and the view it writes to. The platform's own list page is
// absent, so the base steps do nothing.
using System.Collections.Generic;
using System.Web.UI;
using Ufida.T.BAP.Web.Base.Action;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Data;

namespace Ufida.T.BAP.Web.Voucher.VoucherList
{
    public class VoucherListController<TService, TDTO>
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

        protected virtual void CollectControls(Dictionary<string, Control> viewControls)
        {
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
