// Stand-in for the platform namespace Ufida.T.EAP.ProductManager, which 077 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.ProductManager
{
    internal static class NamespaceNote
    {
    }
}
