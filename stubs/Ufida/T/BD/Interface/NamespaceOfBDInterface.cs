// Stand-in for the platform namespace Ufida.T.BD.Interface, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.BD.Interface
{
    public static class NamespaceOfBDInterface
    {
    }
}
