// Stand-in for the platform namespace Smart.Web.UI.WebControls.Util, which 040 imports but none of whose types it calls: it holds no public type.
namespace Smart.Web.UI.WebControls.Util
{
    internal static class NamespaceNote
    {
    }
}
