// Stand-in for the platform namespace Ufida.T.Workflow.BP, which 064 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.Workflow.BP
{
    internal static class NamespaceNote
    {
    }
}
