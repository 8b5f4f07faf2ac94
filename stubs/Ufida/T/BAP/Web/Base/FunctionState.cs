// Stand-in for the platform's state of a toolbar function (Ufida.T.BAP.Web.Base.FunctionState).
namespace Ufida.T.BAP.Web.Base
{
    public enum FunctionState
    {
        Available,
        DisAvailable,
        Disable,
        Readonly,
        Hide,
        Hiden,
        Vanish
    }
}
