// Stand-in for the platform's pop-up calculator control (Ufida.T.EAP.WebControls.Calculator): the element the client calculator opens in.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Ufida.T.EAP.WebControls
{
    public class Calculator : WebControl
    {
        public Calculator() : base(HtmlTextWriterTag.Div)
        {
        }
    }
}
