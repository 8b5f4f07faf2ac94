// Stand-in for the platform's WebForms MVC controller contract (Ufida.T.BAP.Web.MVC.ITController): the page hands it its request.
namespace Ufida.T.BAP.Web.MVC
{
    public interface ITController
    {
        void Execute(RequestContext requestContext);
    }
}
