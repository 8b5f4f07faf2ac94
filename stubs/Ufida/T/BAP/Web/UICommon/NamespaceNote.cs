// Stand-in for the platform namespace Ufida.T.BAP.Web.UICommon, which 031 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.BAP.Web.UICommon
{
    internal static class NamespaceNote
    {
    }
}
