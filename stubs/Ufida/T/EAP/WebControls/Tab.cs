// Stand-in for the platform's tab page control (Ufida.T.EAP.WebControls.Tab): a web control with its id and attributes.
namespace Ufida.T.EAP.WebControls
{
    public class Tab : System.Web.UI.WebControls.WebControl
    {
        public string Text { get; set; }
        public bool Selected { get; set; }
    }
}
