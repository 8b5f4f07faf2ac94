// Stand-in for the platform namespace Ufida.T.SM.IMP, which 064 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.SM.IMP
{
    internal static class NamespaceNote
    {
    }
}
