// Stand-in for the platform's WebForms MVC view base (Ufida.T.BAP.Web.MVC.TView): the page it renders on (UIPage), its script files
// (a script tag on the page each) and the page's client script manager.
using System.Web.UI;

namespace Ufida.T.BAP.Web.MVC
{
    public class TView : ITView
    {
        public Page UIPage { get; set; }

        public System.Web.SessionState.HttpSessionState Session
        {
            get { return UIPage.Session; }
        }

        public ClientScriptManager ClientScript
        {
            get { return UIPage.ClientScript; }
        }

        protected void AddJsFile(string path)
        {
            UIPage.ClientScript.RegisterClientScriptInclude(GetType(), path, UIPage.ResolveUrl("~/" + path));
        }
    }
}
