// Stand-in for the platform namespace Ufida.T.LANVAVIA.Web.Comm, which 040 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.LANVAVIA.Web.Comm
{
    internal static class NamespaceNote
    {
    }
}
