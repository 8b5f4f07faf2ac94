// Stand-in for the platform's multi-choice reference box (Ufida.T.EAP.WebControls.MultiRefTextBox).
namespace Ufida.T.EAP.WebControls
{
    public class MultiRefTextBox : EditControl
    {
        public string RefWhere { get; set; }
        public string OnRefClick { get; set; }
        public string OnRefClicked { get; set; }
    }
}
