// Stand-in for the platform namespace Ufida.T.ST.BD, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.ST.BD
{
    public static class NamespaceOfSTBD
    {
    }
}
