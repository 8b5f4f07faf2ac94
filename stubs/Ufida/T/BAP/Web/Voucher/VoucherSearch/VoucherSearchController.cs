// Stand-in for the platform's voucher search dialog controller (Ufida.T.BAP.Web.Voucher.VoucherSearch.VoucherSearchController): the
// steps the page runs (InitControl, RegisterClientEvent, ImportJsFile, ExecuteAction of the posted action, Search), and the
// scripts and view it writes to. BAPView/Search.aspx shows the dialog (Show); a postback of it is its search (its Cancel is a client
// script), which keeps the search through the search manager.
using System.Collections.Generic;
using System.Web.UI;
using Ufida.T.BAP.Web.Base.Action;
using Ufida.T.BAP.Web.Report;

namespace Ufida.T.BAP.Web.Voucher.VoucherSearch
{
    public class VoucherSearchController
    {
        /// <summary>Script the view runs after it renders.</summary>
        public List<string> JsRender { get; } = new List<string>();
        public VoucherSearchController()
        {
            SearchManager = new SearchManager();
            JsFiles = new List<string>();
            CancelButton = new System.Web.UI.WebControls.Button();
        }

        public Page View { get; set; }
        public string Action { get; set; }
        public string RawUrl { get; set; }
        public SearchManager SearchManager { get; set; }
        public System.Web.UI.WebControls.Button CancelButton { get; set; }
        /// <summary>The script files the view takes, in order.</summary>
        public List<string> JsFiles { get; private set; }

        protected void AddJsFile(string path)
        {
            JsFiles.Add(path);
        }

        protected virtual void InitControl()
        {
        }

        protected virtual void RegisterClientEvent()
        {
        }

        protected virtual void ImportJsFile()
        {
        }

        protected virtual void ExecuteAction(ActionContext ctx)
        {
            if (ctx.Action == "Search")
                Search();
        }

        protected virtual void Search()
        {
            SearchManager.SaveCommonSearch();
        }

        /// <summary>The dialog's steps when its page shows it (its search panel holds the plan's filters).</summary>
        public void Show()
        {
            ImportJsFile();
            InitControl();
            RegisterClientEvent();
            if (View.IsPostBack)
                ExecuteAction(new ActionContext { Action = Action = "Search" });
        }

        /// <summary>The search control the dialog shows.</summary>
        public System.Web.UI.WebControls.WebControl SearchControl { get; set; }
    }
}
