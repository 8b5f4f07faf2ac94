// Stand-in for the platform's BAPView pages of the archive cards, lists and search dialogs (BAPView/BaseInfoCard.aspx,
// BAPView/BaseInfoList.aspx, BAPView/Search.aspx): the menu the URL names (mId) has its views in eap_viewset, each naming its
// controller (viewcontroller); the page runs the one of its kind: a card controller on the card page; a list controller, or the
// grid of a document's linked documents, on the list page (each run as a page, see BaseInfoController); a search dialog's
// controller on the search page, over the search panel of the user's current plan of the search the URL names (SearchName).
// What a page shows is a plain page: the ajaxpro proxy of the controller, its script files, and as "BAPView" what it shows.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Compilation;
using System.Web.UI;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.BAP.Web.Voucher.VoucherAssociate;
using Ufida.T.BAP.Web.Voucher.VoucherSearch;
using Ufida.T.EAP.Dal;

namespace Ufida.T.BAP.Web.BAPView
{
    public class BaseInfoPage : Page
    {
        private VoucherSearchController search;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            string page = System.IO.Path.GetFileNameWithoutExtension(Request.FilePath).ToLowerInvariant();
            Type[] kinds = page == "baseinfolist" ? new[] { typeof(BaseInfoListController<,>), typeof(VoucherAssociateControllerBase) }
                : page == "search" ? new[] { typeof(VoucherSearchController) } : new[] { typeof(BaseInfoCardController<,>) };
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("menu", Request.QueryString["mId"] ?? "");
            Type controller = session.findDataTable("select v.viewcontroller from eap_viewset v join eap_menu m on m.id = v.idmenu where upper(m.code) = upper(@menu)")
                .Rows.Cast<DataRow>().Select(r => r[0] as string).Where(n => !string.IsNullOrEmpty(n))
                .Select(n => BuildManager.GetType(n.Trim(), false, true)).FirstOrDefault(t => t != null && kinds.Any(k => IsOf(t, k)));
            if (controller == null)
            {
                Response.StatusCode = 404;
                Response.Write("No view of the page " + page + " is named for the menu " + HttpUtility.HtmlEncode(Request.QueryString["mId"]));
                Context.ApplicationInstance.CompleteRequest();
            }
            else if (typeof(IHttpHandler).IsAssignableFrom(controller))
            {
                Server.Execute((IHttpHandler)Activator.CreateInstance(controller), Response.Output, true);
                Context.ApplicationInstance.CompleteRequest();
            }
            else
            {
                var panel = new Ufida.T.EAP.SearchControl.SimpleSearchControl { ID = "SearchControl", SearchName = Request.QueryString["SearchName"] };
                panel.LoadSearchPlan(panel.SearchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle.Advanced);
                panel.SearchPlan = ((Ufida.T.EAP.QueryExt.Interface.ISearchService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.QueryExt.Interface.ISearchService)))
                    .GetCurrentSearchPlan(panel.SearchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle.Advanced, (string)Ufida.T.BAP.Base.Util.LoginInfoHelper.GetUserID());
                // in the page's form, which posts the dialog back to it
                Controls.Add(new System.Web.UI.HtmlControls.HtmlForm { Controls = { panel } });
                search = (VoucherSearchController)Activator.CreateInstance(controller);
                search.View = this;
                search.RawUrl = Request.RawUrl;
                search.SearchControl = search.SearchManager.SearchControl = panel;
            }
        }

        /// <summary>The search dialog's steps, once its panel has its filters.</summary>
        protected override void OnPreRenderComplete(EventArgs e)
        {
            base.OnPreRenderComplete(e);
            if (search != null)
                search.Show();
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // the page's answer is written already (no view of the page, or the controller ran as its own page): ended without aborting
            // the thread, which Mono's server does not always recover from
            if (search == null)
                return;
            var panel = (Ufida.T.EAP.SearchControl.SimpleSearchControl)search.SearchControl;
            Write(writer, search.GetType(), search.JsFiles, "", new Dictionary<string, object>
            {
                { "ClientObject", ClientObject(search.GetType()) }, { "SearchName", panel.SearchName }, { "Filter", panel.SearchPlanSQLWhere }, { "Script", search.JsRender }
            }, panel.Parent);
        }

        /// <summary>The page of a controller: its ajaxpro proxy, its script files, the controls and, as "BAPView", what it shows.</summary>
        internal static void Write(HtmlTextWriter writer, Type controller, IEnumerable<string> jsFiles, string title, object view, params Control[] controls)
        {
            string root = HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/') + "/";
            var scripts = new List<string> { "ajaxpro/core.ashx", "ajaxpro/" + controller.FullName + "," + controller.Assembly.GetName().Name + ".ashx" };
            scripts.AddRange(jsFiles);
            writer.Write("<!DOCTYPE html><html><head><title>" + HttpUtility.HtmlEncode(title) + "</title>");
            foreach (string script in scripts)
                writer.Write("<script type=\"text/javascript\" src=\"" + HttpUtility.HtmlAttributeEncode(script.StartsWith("~/") ? root + script.Substring(2) : root + script) + "\"></script>");
            writer.Write("</head><body>");
            foreach (Control control in controls)
                control.RenderControl(writer);
            writer.Write("<script type=\"text/javascript\">var BAPView=" + AjaxPro.JavaScriptSerializer.Serialize(view).Replace("</", "<\\/") + ";</script></body></html>");
        }

        /// <summary>The client script object that drives the controller's view.</summary>
        internal static string ClientObject(Type controller)
        {
            var client = (Ufida.T.BAP.Web.Base.Attribute.ClientObjectAttribute)System.Attribute.GetCustomAttribute(controller, typeof(Ufida.T.BAP.Web.Base.Attribute.ClientObjectAttribute));
            return client == null ? null : client.ClientObjectName;
        }

        private static bool IsOf(Type type, Type kind)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (t == kind || (t.IsGenericType && t.GetGenericTypeDefinition() == kind))
                    return true;
            return false;
        }
    }
}
