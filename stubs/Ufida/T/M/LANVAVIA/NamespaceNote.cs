// Stand-in for the platform namespace Ufida.T.M.LANVAVIA, which 064 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.M.LANVAVIA
{
    internal static class NamespaceNote
    {
    }
}
