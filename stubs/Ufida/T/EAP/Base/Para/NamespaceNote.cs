// Stand-in for the platform namespace Ufida.T.EAP.Base.Para, which 035 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.Base.Para
{
    internal static class NamespaceNote
    {
    }
}
