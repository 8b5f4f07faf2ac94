// Stand-in for the platform namespace Ufida.T.EAP.Web.Operation, which 005 import without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.Web.Operation
{
    internal static class NamespaceNote
    {
    }
}
