// Stand-in for the platform namespace Ufida.T.ST.UIcommon, which 039 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.ST.UIcommon
{
    internal static class NamespaceNote
    {
    }
}
