// Stand-in for the platform's WebForms MVC request context (Ufida.T.BAP.Web.MVC.RequestContext): the page the request runs on.
using System.Web.UI;

namespace Ufida.T.BAP.Web.MVC
{
    public class RequestContext
    {
        public RequestContext(Page page)
        {
            Page = page;
        }

        public Page Page { get; set; }
    }
}
