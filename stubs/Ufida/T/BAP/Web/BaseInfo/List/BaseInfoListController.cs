// Stand-in for the platform's archive list controller (Ufida.T.BAP.Web.BaseInfo.List.BaseInfoListController<TService,TDTO>): the
// list's filter (DefaultWhereSql, SearchSql, OrderSql), its paging (PageIndex, PageSize) and the page of rows FindPage reads through
// the entity service; the "Search" action answers that page for SearchSql (else DefaultWhereSql). "Search" and "Export" run the list's
// InitSearchSql after InitAjaxProcess; on a BAPView page the list shows the first page of its "Search". "Import" (the posted "dtos") and
// "Export" (the rows of the search) go through the archive's import customiser.
using System;
using System.Linq;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.ImportExport;
using Ufida.T.EAP.Data;

namespace Ufida.T.BAP.Web.BaseInfo.List
{
    public class BaseInfoListController<TService, TDTO> : BaseInfoController<TService, TDTO> where TService : class where TDTO : Ufida.T.EAP.Domains.DTO
    {
        public BaseInfoListController()
        {
            PageIndex = 1;
            PageSize = 20;
            OrderSql = "";
        }

        public string DefaultWhereSql { get; set; }
        public string OrderSql { get; set; }
        public string ColumnSetOrderSql { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; private set; }
        protected virtual string PageTitle { get { return ""; } }

        /// <summary>After the search dialog (SearchStyle=Advanced): the user's current plan of the list's search.</summary>
        protected virtual void InitSearchSql()
        {
            if (GetQueryString("SearchStyle") == "Advanced")
                SearchSql = Ufida.T.BAP.Web.Manager.SearchControlManager.GetSeachSql(SearchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle.Advanced);
        }

        protected void UpdatePageSize()
        {
            if (PageSize <= 0)
                PageSize = 20;
            if (PageIndex <= 0)
                PageIndex = 1;
        }

        public virtual UFTable FindPage(string selectedFields, string whereOql)
        {
            int total, pages;
            UFTable table = FindService.FindPage(out total, out pages, whereOql, PageIndex, PageSize, selectedFields, null);
            TotalCount = total;
            return table;
        }

        protected override void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            if (Action == "Search" || Action == "Export")
                InitSearchSql();
            if (Action == "Search")
                ctx.ResponseData.Data = FindPage("*", Where);
            else if (Action == "Import" || Action == "Export")
            {
                // the archive's import customiser: "<DTO name less DTO>ImportCustomize" beside the controller; with none, the export is the
                // list's rows by its condition
                Type type = GetType().Assembly.GetTypes().FirstOrDefault(t => typeof(BaseIOData).IsAssignableFrom(t) && t.Name == typeof(TDTO).Name.Replace("DTO", "") + "ImportCustomize");
                if (type == null && Action == "Export")
                {
                    ctx.ResponseData.Data = FindService.FindList("*", Where);
                    return;
                }
                var io = (BaseIOData)Activator.CreateInstance(type);
                string voucher = ctx.RequestData.ContainsKey("VoucherName") ? (string)ctx.RequestData["VoucherName"] : GetTemplateId();
                ctx.ResponseData.Data = Action == "Import" ? (object)io.ImportData(voucher, (System.Collections.IList)ctx.RequestData["dtos"]) : io.ConcreteExportData(voucher, Where);
            }
            else
                base.ExecuteAjaxAction(ctx);
        }

        private string Where
        {
            get { return string.IsNullOrEmpty(SearchSql) ? (DefaultWhereSql ?? "1=1") : SearchSql; }
        }

        private object rows;

        protected override void LoadView()
        {
            rows = ExecuteAjaxActionInternal("Search", new System.Collections.Generic.Dictionary<string, object>()).Data;
        }

        protected override object ViewData
        {
            get { return rows; }
        }

        /// <summary>The service of the list's search (its search plans).</summary>
        public object ServiceObj
        {
            get { return Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.QueryExt.Interface.ISearchService)); }
        }

        /// <summary>The name of the list's search unless set: the searchName parameter of the view set that names the list's controller,
        /// else the page's template id.</summary>
        public string SearchName
        {
            get
            {
                if (searchName != null)
                    return searchName;
                Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
                session.addParamenter("controller", GetType().FullName);
                session.addParamenter("code", Ufida.T.BAP.Web.Base.ControllerContext.SearchNameParameter);
                return session.findValue("select i.parametervalue from eap_viewsetitem i join eap_viewset v on v.id = i.idviewset"
                    + " where v.viewcontroller = @controller and i.parametercode = @code") as string ?? GetTemplateId();
            }
            set { searchName = value; }
        }

        private string searchName;
    }
}
