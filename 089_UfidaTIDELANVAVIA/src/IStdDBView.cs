/*
 * Extends the view contract with a Run method that takes the request context.
 */
using Ufida.T.BAP.Web.MVC;

namespace Ufida.T.IDE.LANVAVIA
{
    public interface IStdDBView : ITView
    {
        void Run(RequestContext context);
    }
}
