// Stand-in for the platform namespace Ufida.T.CommonSearch.Model, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.CommonSearch.Model
{
    public static class NamespaceOfCommonSearchModel
    {
    }
}
