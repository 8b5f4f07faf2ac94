// Stand-in for the platform namespace Ufida.T.LANVAVIA.ExceptionHandler, which 040 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.LANVAVIA.ExceptionHandler
{
    internal static class NamespaceNote
    {
    }
}
