// Stand-in for the platform namespace Ufida.T.EAP.FuncLib, which 035 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.FuncLib
{
    internal static class NamespaceNote
    {
    }
}
