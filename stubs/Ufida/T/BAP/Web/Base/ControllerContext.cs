// Stand-in for the platform's view controller context (Ufida.T.BAP.Web.Base.ControllerContext).
namespace Ufida.T.BAP.Web.Base
{
    public class ControllerContext
    {
        public ControllerView View { get; set; }
    }
}
