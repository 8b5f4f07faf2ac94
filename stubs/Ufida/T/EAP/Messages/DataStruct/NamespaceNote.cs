// Stand-in for the platform namespace Ufida.T.EAP.Messages.DataStruct, which 003 import without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.Messages.DataStruct
{
    internal static class NamespaceNote
    {
    }
}
