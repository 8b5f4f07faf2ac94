// Stand-in for the platform namespace Ufida.T.EAP.MsgService, which 003 import without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.MsgService
{
    internal static class NamespaceNote
    {
    }
}
