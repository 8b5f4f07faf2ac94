// Stand-in for the platform's dialog page base (Ufida.T.EAP.DialogPageBase): a page opened as a dialog for a menu function, with the
// menu code and the address it was opened under (the function lock is taken and released under these).
namespace Ufida.T.EAP
{
    public class DialogPageBase : System.Web.UI.Page
    {
        public string MenuCode { get; set; }
        public string RequestUrl { get; set; }
    }
}
