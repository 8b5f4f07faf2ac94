// Stand-in for the platform namespace Ufida.T.ST.BusinessService, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.ST.BusinessService
{
    public static class NamespaceOfSTBusinessService
    {
    }
}
