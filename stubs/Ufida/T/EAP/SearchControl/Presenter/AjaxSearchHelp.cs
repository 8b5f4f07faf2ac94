// Stand-in for the search control's AjaxPro helper (Ufida.T.EAP.SearchControl.Presenter.AjaxSearchHelp), which pages register for the
// search panel's client script; the panel's stand-in calls none of it.
namespace Ufida.T.EAP.SearchControl.Presenter
{
    public class AjaxSearchHelp
    {
    }
}
