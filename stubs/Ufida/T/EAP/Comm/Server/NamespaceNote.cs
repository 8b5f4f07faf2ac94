// Stand-in for the platform namespace Ufida.T.EAP.Comm.Server, which 016 import without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.Comm.Server
{
    internal static class NamespaceNote
    {
    }
}
