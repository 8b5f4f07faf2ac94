// Stand-in for the drop-down style of the platform's reference controls (Ufida.T.EAP.WebControls.EnumDropDownStyle).
namespace Ufida.T.EAP.WebControls
{
    public enum EnumDropDownStyle
    {
        Normal,
        SearchButton,
        Show
    }
}
