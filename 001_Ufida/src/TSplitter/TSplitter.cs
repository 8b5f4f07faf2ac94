using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Security;
using System.Resources;

namespace TSplitter
{
    /// <summary>
    /// Tells where the splitter bar is oriented; vertically between two sections, or horizontally between two sections.
    /// </summary>
    public enum SplitterBarOrientations
    {
        /// <summary>
        /// The SplitterBar is vertical between two regions.
        /// </summary>
        Vertical,
        /// <summary>
        /// The SplitterBar is horizontal between two regions.
        /// </summary>
        Horizontal
    }

    /// <summary>
    /// Tells whether or not to hide the two underlying IFrames when the splitter
    /// is expanded, collapsed, or resized.
    /// </summary>
    public enum SplitterBarIFrameHiding
    {
        /// <summary>
        /// The underlying IFrames will not be hidden.  (If there are no IFrames
        /// underneath the splitter, of course, this will do nothing).
        /// </summary>
        DoNotHide,
        /// <summary>
        /// The IFrame visibility will be set to hidden.
        /// </summary>
        UseVisibility,
        /// <summary>
        /// The IFrame display will be set to none.
        /// </summary>
        UseDisplay
    }
}
