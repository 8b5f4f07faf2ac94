// Stand-in for the platform namespace Ufida.T.EAP.LANVAVIA.Web, which 040 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.LANVAVIA.Web
{
    internal static class NamespaceNote
    {
    }
}
