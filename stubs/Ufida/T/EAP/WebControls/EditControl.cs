// Stand-in for the platform's editing control (Ufida.T.EAP.WebControls.EditControl): the value, text and code it holds
// and the client script hooks and restrictions the page sets on it. As an input it renders its name, value and read-only
// state, and takes the value posted back under its name.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Ufida.T.EAP.WebControls
{
    public class EditControl : WebControl, IPostBackDataHandler
    {
        /// <summary>The client function run when the reference button is clicked.</summary>
        public string OnRefClicked { get; set; }
        /// <summary>The condition on the rows the reference offers.</summary>
        public string RefWhere { get; set; }
        /// <summary>The client function run before the drop-down opens.</summary>
        public string BeforeDropDown { get; set; }
        public EditControl() : base(HtmlTextWriterTag.Input)
        {
        }

        public EditControl(HtmlTextWriterTag tag) : base(tag)
        {
        }

        public object Value { get; set; }
        public object Value2 { get; set; }
        public string Text { get; set; }
        public string Code { get; set; }
        public bool ReadOnly { get; set; }
        /// <summary>The client function run when the value changes.</summary>
        public string OnValueChange { get; set; }
        /// <summary>The client function run when the reference changes.</summary>
        public string OnRefChanged { get; set; }
        /// <summary>The condition on the items the drop-down offers.</summary>
        public string DropDownWhere { get; set; }
        /// <summary>The enumeration items the drop-down offers.</summary>
        public Ufida.T.EAP.Domains.EnumItem[] EnumItems { get; set; }

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            if (postCollection[postDataKey] == null)
                return false;
            Value = postCollection[postDataKey];
            return true;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (TagKey != HtmlTextWriterTag.Input)
                return;
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, System.Convert.ToString(Value));
            if (ReadOnly)
                writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
        }
    }
}
