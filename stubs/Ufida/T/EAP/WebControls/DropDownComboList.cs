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

        /// <summary>The items offered (value: Id, text: Name), and the chosen item's Id (posted back) and text.</summary>
        public System.Collections.Generic.List<Ufida.T.EAP.Domains.EnumItem> EnumItems { get; set; }
        public string Value
        {
            get { return Page != null && Page.IsPostBack && Page.Request.Form[UniqueID] != null ? Page.Request.Form[UniqueID] : value; }
            set { this.value = value; }
        }
        private string value;
        /// <summary>The text set, else on postback the name of the item chosen.</summary>
        public string Text
        {
            get
            {
                if (text != null || Page == null || !Page.IsPostBack || EnumItems == null)
                    return text;
                Ufida.T.EAP.Domains.EnumItem chosen = EnumItems.Find(item => item.Id == Value);
                return chosen == null ? null : chosen.Name;
            }
            set { text = value; }
        }
        private string text;

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            if (EnumItems == null)
                return;
            foreach (Ufida.T.EAP.Domains.EnumItem item in EnumItems)
                writer.Write("<option value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(item.Id) + "\"" + (item.Id == Value ? " selected=\"selected\"" : "") + ">"
                    + System.Web.HttpUtility.HtmlEncode(item.Name) + "</option>");
        }
    }
}
