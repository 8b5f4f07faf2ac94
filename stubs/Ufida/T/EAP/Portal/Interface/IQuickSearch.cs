// Stand-in for the platform's portal quick-search service (Ufida.T.EAP.Portal.Interface.IQuickSearch): fetched by the portal, none of its members called.
namespace Ufida.T.EAP.Portal.Interface
{
    public interface IQuickSearch
    {
    }
}
