// Stand-in for the platform namespace Ufida.T.EAP.LANVAVIA.Util, which 044 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.LANVAVIA.Util
{
    internal static class NamespaceNote
    {
    }
}
