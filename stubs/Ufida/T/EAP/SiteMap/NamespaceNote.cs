// Stand-in for the platform namespace Ufida.T.EAP.SiteMap, which 035 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.SiteMap
{
    internal static class NamespaceNote
    {
    }
}
