// Stand-in for the platform's online-help link under the name 064 gives it (Ufida.T.LANVAVIA.Util.HelpControl): the same as
// Ufida.T.BAP.Web.Util.HelpControl.
using System.Web.UI;

namespace Ufida.T.LANVAVIA.Util
{
    public static class HelpControl
    {
        public static void PutContainer(Control container, string pageUrl)
        {
            Ufida.T.BAP.Web.Util.HelpControl.PutContainer(container, pageUrl);
        }
    }
}
