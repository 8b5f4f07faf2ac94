// Stand-in for the platform's state of a card control (Ufida.T.BAP.Web.Base.ControlState).
namespace Ufida.T.BAP.Web.Base
{
    public enum ControlState
    {
        Enabled,
        Disabled,
        Disable,
        Visible,
        Hide
    }
}
