// Stand-in for the platform namespace Ufida.T.EAP.Log.Manager, which 064 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.Log.Manager
{
    internal static class NamespaceNote
    {
    }
}
