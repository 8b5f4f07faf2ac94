// Stand-in for the platform namespace Ufida.T.EAP.DataStruct.Data, which 003 import without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.DataStruct.Data
{
    internal static class NamespaceNote
    {
    }
}
