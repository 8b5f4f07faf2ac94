// Stand-in for the platform's reference-box filter of a search control (Ufida.T.EAP.SearchControl.FilterRefComboBox).
namespace Ufida.T.EAP.SearchControl
{
    public class FilterRefComboBox : FilterControl
    {
    }
}
