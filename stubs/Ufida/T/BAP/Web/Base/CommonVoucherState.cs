// Stand-in for the platform's state of a card page (Ufida.T.BAP.Web.Base.CommonVoucherState).
namespace Ufida.T.BAP.Web.Base
{
    public enum CommonVoucherState
    {
        Browse,
        Browsed,
        Edited
    }
}
