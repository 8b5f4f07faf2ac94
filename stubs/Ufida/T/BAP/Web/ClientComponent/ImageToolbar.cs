// Stand-in for the platform's image toolbar (Ufida.T.BAP.Web.ClientComponent.ImageToolbar): Render writes to the page the script that
// builds it in the browser (var imageToolbar_<container> with its image, click handler and visible buttons).
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Ufida.T.BAP.Web.ClientComponent
{
    public class ImageToolbar
    {
        private readonly PageClientComponentContainer container;
        private readonly List<ImageToolbarItem> items = new List<ImageToolbarItem>();

        public ImageToolbar(PageClientComponentContainer container)
        {
            this.container = container;
        }

        public string ClickEvent { get; set; }
        public string ImageUrl { get; set; }
        public string RenderTo { get; set; }
        public List<ImageToolbarItem> Items { get { return items; } }

        public void Render()
        {
            string buttons = string.Join(",", items.Where(i => i.Visible).Select(i => "{id:'" + HttpUtility.JavaScriptStringEncode(i.ID) + "',text:'" + HttpUtility.JavaScriptStringEncode(i.Text) + "'}"));
            container.Page.ClientScript.RegisterStartupScript(typeof(ImageToolbar), RenderTo, "var imageToolbar_" + RenderTo + " = {renderTo:'" + HttpUtility.JavaScriptStringEncode(RenderTo)
                + "',image:'" + HttpUtility.JavaScriptStringEncode(ImageUrl) + "',click:'" + HttpUtility.JavaScriptStringEncode(ClickEvent) + "',items:[" + buttons + "]};", true);
        }
    }
}
