// Stand-in for the platform's WebForms MVC view contract (Ufida.T.BAP.Web.MVC.ITView).
namespace Ufida.T.BAP.Web.MVC
{
    public interface ITView
    {
    }
}
