// Stand-in for the platform namespace Ufida.T.ST.BE, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.ST.BE
{
    public static class NamespaceOfSTBE
    {
    }
}
