// Stand-in for the platform namespace Ufida.T.EAP.Domains.KnownTypes, which 031 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.Domains.KnownTypes
{
    internal static class NamespaceNote
    {
    }
}
