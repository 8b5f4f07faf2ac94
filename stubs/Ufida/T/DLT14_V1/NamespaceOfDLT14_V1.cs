// Stand-in for the platform namespace Ufida.T.DLT14_V1, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.DLT14_V1
{
    public static class NamespaceOfDLT14_V1
    {
    }
}
