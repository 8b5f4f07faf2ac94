// Stand-in for the platform namespace Ufida.T.DI.Interface, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.DI.Interface
{
    public static class NamespaceOfDIInterface
    {
    }
}
