// Stand-in for the platform's check box before a search item (Ufida.T.EAP.QueryExt.DTO.PrefixCheckCtrlStyle).
namespace Ufida.T.EAP.QueryExt.DTO
{
    public enum PrefixCheckCtrlStyle
    {
        None, CheckBox
    }
}
