// Stand-in for the platform namespace Ufida.T.CBO.Financial.Interface, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.CBO.Financial.Interface
{
    public static class NamespaceOfCBOFinancialInterface
    {
    }
}
