// Stand-in for the platform's check-box filter of a search control (Ufida.T.EAP.SearchControl.FilterCheckBox): a filter whose begin control is a check box.
namespace Ufida.T.EAP.SearchControl
{
    public class FilterCheckBox : FilterControl
    {
    }
}
