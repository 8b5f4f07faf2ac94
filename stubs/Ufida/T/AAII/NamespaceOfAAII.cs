// Stand-in for the platform namespace Ufida.T.AAII, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.AAII
{
    public static class NamespaceOfAAII
    {
    }
}
