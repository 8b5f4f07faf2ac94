// Stand-in for the platform namespace Ufida.T.EAP.DataStruct.Base, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.EAP.DataStruct.Base
{
    public static class NamespaceOfEAPDataStructBase
    {
    }
}
