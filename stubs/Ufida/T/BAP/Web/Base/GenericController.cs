// Stand-in for the platform's page controller run at every page load (Ufida.T.BAP.Web.Base.GenericController): the platform's
// page extensions it would run are absent here, so there is nothing for it to do.
using System.Web.UI;

namespace Ufida.T.BAP.Web.Base
{
    public class GenericController
    {
        public void Execute(Page page)
        {
        }
    }
}
