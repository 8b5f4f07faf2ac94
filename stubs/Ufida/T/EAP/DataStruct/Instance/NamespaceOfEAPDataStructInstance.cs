// Stand-in for the platform namespace Ufida.T.EAP.DataStruct.Instance, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.EAP.DataStruct.Instance
{
    public static class NamespaceOfEAPDataStructInstance
    {
    }
}
