// Stand-in for the platform namespace Smart.Web.UI.ExtWebControls, which 036 imports but none of whose types it calls: it holds no public type.
namespace Smart.Web.UI.ExtWebControls
{
    internal static class NamespaceNote
    {
    }
}
