// Stand-in for the platform's number box (Ufida.T.EAP.WebControls.NumTextBox).
namespace Ufida.T.EAP.WebControls
{
    public class NumTextBox : EditControl
    {
        public double Number { get; set; }
    }
}
