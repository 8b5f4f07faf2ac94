// Stand-in for the platform namespace Ufida.T.Validate.Interface, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.Validate.Interface
{
    public static class NamespaceOfValidateInterface
    {
    }
}
