// Stand-in for the platform namespace Ufida.T.Common.Utility, which 078 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.Common.Utility
{
    internal static class NamespaceNote
    {
    }
}
