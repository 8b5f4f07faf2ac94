// Stand-in for the platform namespace Ufida.T.ARAP.Interface, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.ARAP.Interface
{
    public static class NamespaceOfARAPInterface
    {
    }
}
