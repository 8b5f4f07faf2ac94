// Stand-in for the platform namespace Ufida.T.EAP.Business.Service.DynamicFunction, which 040 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.Business.Service.DynamicFunction
{
    internal static class NamespaceNote
    {
    }
}
