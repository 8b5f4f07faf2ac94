// Stand-in for the platform's voucher head field control (Ufida.T.EAP.WebControls.LabelControl): a caption and the
// input control (ctlControl) of one field.
namespace Ufida.T.EAP.WebControls
{
    public class LabelControl : System.Web.UI.Control
    {
        public System.Web.UI.WebControls.WebControl ctlControl { get; set; }
    }
}
