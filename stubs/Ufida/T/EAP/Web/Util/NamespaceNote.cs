// Stand-in for the platform namespace Ufida.T.EAP.Web.Util, which 029 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.Web.Util
{
    internal static class NamespaceNote
    {
    }
}
