// Stand-in for the platform's controller view (Ufida.T.BAP.Web.Base.ControllerView): the page a controller drives, with its resource texts.
using System.Web;
using System.Web.UI;

namespace Ufida.T.BAP.Web.Base
{
    public class ControllerView : Page
    {
        /// <summary>The text of the App_GlobalResources class by key.</summary>
        public new object GetGlobalResourceObject(string classKey, string resourceKey)
        {
            return HttpContext.GetGlobalResourceObject(classKey, resourceKey);
        }
    }
}
