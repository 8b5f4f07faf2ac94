// Stand-in for the platform's date range drop-down (Ufida.T.EAP.WebControls.DateSelectDropDown): Value and Value2 are the range.
namespace Ufida.T.EAP.WebControls
{
    public class DateSelectDropDown : EditControl
    {
    }
}
