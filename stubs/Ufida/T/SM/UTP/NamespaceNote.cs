// Stand-in for the platform namespace Ufida.T.SM.UTP, which 050 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.SM.UTP
{
    internal static class NamespaceNote
    {
    }
}
