// Stand-in for the platform namespace Ufida.T.SM.IP, which 050 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.SM.IP
{
    internal static class NamespaceNote
    {
    }
}
