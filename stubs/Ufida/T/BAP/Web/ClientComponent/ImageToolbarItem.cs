// Stand-in for the platform's image toolbar button (Ufida.T.BAP.Web.ClientComponent.ImageToolbarItem): its text, id and visibility.
namespace Ufida.T.BAP.Web.ClientComponent
{
    public class ImageToolbarItem
    {
        public ImageToolbarItem(string text, string id, bool visible)
        {
            Text = text;
            ID = id;
            Visible = visible;
        }

        public string Text { get; set; }
        public string ID { get; set; }
        public bool Visible { get; set; }
        /// <summary>The button stays pressed once chosen (a toggle).</summary>
        public bool EnableSelect { get; set; }

        /// <summary>The button's id, as the page's lists of buttons name it.</summary>
        public string Value { get { return ID; } }
    }
}
