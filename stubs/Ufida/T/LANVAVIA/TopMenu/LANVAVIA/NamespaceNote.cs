// Stand-in for the platform namespace Ufida.T.LANVAVIA.TopMenu.LANVAVIA, which 054 VersionUpgrade imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.LANVAVIA.TopMenu.LANVAVIA
{
    internal static class NamespaceNote
    {
    }
}
