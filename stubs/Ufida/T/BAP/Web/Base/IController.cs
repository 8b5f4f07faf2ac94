// Stand-in for the platform's view controller interface (Ufida.T.BAP.Web.Base.IController).
namespace Ufida.T.BAP.Web.Base
{
    public interface IController
    {
    }
}
