// Stand-in for the platform's text combo box (Ufida.T.EAP.WebControls.TextComboBox).
namespace Ufida.T.EAP.WebControls
{
    public class TextComboBox : EditControl
    {
        /// <summary>The query whose first column gives the combo's choices.</summary>
        public string RefSql { get; set; }
    }
}
