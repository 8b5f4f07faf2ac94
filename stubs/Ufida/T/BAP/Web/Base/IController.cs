// Stand-in for the platform's view controller interface (Ufida.T.BAP.Web.Base.IController): the controller a view page gets runs its
// steps over the view's controls.
namespace Ufida.T.BAP.Web.Base
{
    public interface IController
    {
        void Execute(ControllerContext context);
    }
}
