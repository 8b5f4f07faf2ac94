// Stand-in for the platform's multi-reference filter of a search control (Ufida.T.EAP.SearchControl.FilterMultiRefTextBox).
namespace Ufida.T.EAP.SearchControl
{
    public class FilterMultiRefTextBox : FilterControl
    {
    }
}
