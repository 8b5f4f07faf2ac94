// Stand-in for the platform namespace Ufida.T.UA.CurrentStockQuery.Interface, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.UA.CurrentStockQuery.Interface
{
    public static class NamespaceOfUACurrentStockQueryInterface
    {
    }
}
