// Stand-in for the platform namespace Ufida.T.EAP.Interface.Operation, which 005 import without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.Interface.Operation
{
    internal static class NamespaceNote
    {
    }
}
