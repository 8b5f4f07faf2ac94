// Stand-in for the platform's portal history service (Ufida.T.EAP.Portal.Interface.IHistory): fetched by the portal, none of its members called.
namespace Ufida.T.EAP.Portal.Interface
{
    public interface IHistory
    {
    }
}
