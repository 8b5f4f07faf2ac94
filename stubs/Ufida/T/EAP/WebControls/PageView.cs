// Stand-in for the platform's page of a multi-page control (Ufida.T.EAP.WebControls.PageView): a panel that is the selected page or not.
namespace Ufida.T.EAP.WebControls
{
    public class PageView : System.Web.UI.WebControls.Panel
    {
        public bool Selected { get; set; }
    }
}
