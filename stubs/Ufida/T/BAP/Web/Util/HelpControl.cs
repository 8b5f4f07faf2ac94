// Stand-in for the platform's online-help link (Ufida.T.BAP.Web.Util.HelpControl): puts the help icon (imgHelpContainer) into the
// container, pointing at the help of the page.
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Ufida.T.BAP.Web.Util
{
    public static class HelpControl
    {
        public static void PutContainer(Control container, string pageUrl)
        {
            var image = new HtmlImage { ID = "imgHelpContainer", Alt = "帮助" };
            image.Attributes["title"] = pageUrl;
            container.Controls.Add(image);
        }

        public static void PutContainer(Control container, string pageUrl, int right)
        {
            PutContainer(container, pageUrl);
            ((HtmlImage)container.Controls[container.Controls.Count - 1]).Style["right"] = right + "px";
        }
    }
}
