// Stand-in for the platform's multi-choice reference box (Ufida.T.EAP.WebControls.MultiRefTextBox).
namespace Ufida.T.EAP.WebControls
{
    public class MultiRefTextBox : EditControl
    {
        /// <summary>The text box that shows the chosen items.</summary>
        public System.Web.UI.WebControls.TextBox TextBox { get; } = new System.Web.UI.WebControls.TextBox();
        public string OnRefClick { get; set; }
    }
}
