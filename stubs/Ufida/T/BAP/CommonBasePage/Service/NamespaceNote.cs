// Stand-in for the platform namespace Ufida.T.BAP.CommonBasePage.Service, which 049 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.BAP.CommonBasePage.Service
{
    internal static class NamespaceNote
    {
    }
}
