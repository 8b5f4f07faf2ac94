// Stand-in for the platform's BAPView pages of the archive cards and lists (BAPView/BaseInfoCard.aspx, BAPView/BaseInfoList.aspx):
// the menu the URL names (mId) has its views in eap_viewset, each naming its controller (viewcontroller); the page runs the one of
// its kind (a card controller on the card page, a list controller on the list page) as a page (see BaseInfoController).
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Compilation;
using System.Web.UI;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.EAP.Dal;

namespace Ufida.T.BAP.Web.BAPView
{
    public class BaseInfoPage : Page
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Type kind = Request.FilePath.EndsWith("BaseInfoList.aspx", StringComparison.OrdinalIgnoreCase) ? typeof(BaseInfoListController<,>) : typeof(BaseInfoCardController<,>);
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("menu", Request.QueryString["mId"] ?? "");
            Type controller = session.findDataTable("select v.viewcontroller from eap_viewset v join eap_menu m on m.id = v.idmenu where upper(m.code) = upper(@menu)")
                .Rows.Cast<DataRow>().Select(r => r[0] as string).Where(n => !string.IsNullOrEmpty(n))
                .Select(n => BuildManager.GetType(n.Trim(), false, true)).FirstOrDefault(t => t != null && IsOf(t, kind));
            if (controller == null)
            {
                Response.StatusCode = 404;
                Response.Write("No " + kind.Name.Substring(0, kind.Name.IndexOf('`')) + " is named for the menu " + HttpUtility.HtmlEncode(Request.QueryString["mId"]));
            }
            else
                Server.Execute((IHttpHandler)Activator.CreateInstance(controller), Response.Output, true);
            Response.End();
        }

        private static bool IsOf(Type type, Type generic)
        {
            for (Type t = type; t != null; t = t.BaseType)
                if (t.IsGenericType && t.GetGenericTypeDefinition() == generic)
                    return true;
            return false;
        }
    }
}
