// Stand-in for the platform namespace Ufida.T.EAP.Business.Service.RefSet, which 040 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.Business.Service.RefSet
{
    internal static class NamespaceNote
    {
    }
}
