// Stand-in for the platform's date box (Ufida.T.EAP.WebControls.DateDropDown): a text input holding a date (yyyy-MM-dd).
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Ufida.T.EAP.WebControls
{
    public class DateDropDown : WebControl
    {
        public DateDropDown() : base(HtmlTextWriterTag.Input)
        {
        }

        public DateTime? Value { get; set; }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Value.HasValue ? Value.Value.ToString("yyyy-MM-dd") : "");
        }
    }
}
