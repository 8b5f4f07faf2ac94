// Stand-in for the platform's drop-down grid panel of a reference control (Ufida.T.EAP.WebControls.DropDownGrid): a div that carries
// the fields it shows.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Ufida.T.EAP.WebControls
{
    public class DropDownGrid : WebControl
    {
        public DropDownGrid() : base(HtmlTextWriterTag.Div)
        {
        }

        public string AllRefDropDownFields { get; set; }
        public bool AllowEdit { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute("allRefDropDownFields", AllRefDropDownFields);
        }
    }
}
