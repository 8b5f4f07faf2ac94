// Stand-in for the platform namespace Smart.Web.UI.WebControls.DataModel, which 062 imports but none of whose types it calls: it holds no public type.
namespace Smart.Web.UI.WebControls.DataModel
{
    internal static class NamespaceNote
    {
    }
}
