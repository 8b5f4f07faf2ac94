// Stand-in for the platform's drop-down list control (Ufida.T.EAP.WebControls.DropDownComboList): a select element for the client script
// that fills it.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Ufida.T.EAP.WebControls
{
    public class DropDownComboList : WebControl
    {
        public DropDownComboList() : base(HtmlTextWriterTag.Select)
        {
        }
    }
}
