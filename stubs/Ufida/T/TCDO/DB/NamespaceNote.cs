// Stand-in for the platform namespace Ufida.T.TCDO.DB, which 077 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.TCDO.DB
{
    internal static class NamespaceNote
    {
    }
}
