// Stand-in for the platform's reference combo box (Ufida.T.EAP.WebControls.RefComboBox): a text input whose reference settings go to
// the page as attributes, for the client script that drives it; its value is the text posted back (as any EditControl's).
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Ufida.T.EAP.WebControls
{
    public class RefComboBox : EditControl
    {
        public new string Value
        {
            get { return System.Convert.ToString(base.Value); }
            set { base.Value = value; }
        }

        /// <summary>The client script that sets the control up; the platform's client library is not here, so there is none.</summary>
        public string GetInitScript(bool renderScriptTag)
        {
            return string.Empty;
        }
        public string DropDownWhere { get; set; }
        public System.Collections.Generic.IList<Ufida.T.EAP.Domains.EnumItem> EnumItems { get; set; }
        public RefComboBox() : base(HtmlTextWriterTag.Input)
        {
        }

        public string RefDataSource { get; set; }
        public string RefObject { get; set; }
        public bool ShowComboButton { get; set; }
        public bool ShowRefButton { get; set; }
        public bool RenderInitScript { get; set; }
        public bool AllowAdd { get; set; }
        public bool AutoLoadData { get; set; }
        public string DropDownPanelID { get; set; }
        public EnumDropDownStyle DropDownStyle { get; set; }
        public string RefDropDownFields { get; set; }
        public string RefAddPageWidth { get; set; }
        public string RefAddPageHeight { get; set; }
        public bool AllowFilterSet { get; set; }
        public bool ShowEmptyRow { get; set; }
        public bool RefContinuumSelectButtonVisible { get; set; }
        public bool AllowEdit { get; set; }
        public string RefAddPage { get; set; }
        public bool AllowColumnSet { get; set; }
        public string EnumName { get; set; }
        /// <summary>The client function called when the combo's button is clicked.</summary>
        public string OnComboClick { get; set; }
        public bool RefAddButtonVisible { get; set; }
        public bool RefCategoryTreeVisible { get; set; }
        public string RefPage { get; set; }

        public void AddExtendAttribute(string name, string value)
        {
            Attributes[name] = value;
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute("refDataSource", RefDataSource);
            writer.AddAttribute("refObject", RefObject);
            writer.AddAttribute("dropDownPanelID", DropDownPanelID);
            writer.AddAttribute("refDropDownFields", RefDropDownFields);
        }
    }
}
