// Stand-in for the platform's holder of a page's client components (Ufida.T.BAP.Web.ClientComponent.PageClientComponentContainer): the
// page whose script the components are written to.
using System.Web.UI;

namespace Ufida.T.BAP.Web.ClientComponent
{
    public class PageClientComponentContainer
    {
        public PageClientComponentContainer(Page page)
        {
            Page = page;
        }

        public Page Page { get; private set; }
    }
}
