// Stand-in for the platform namespace Ufida.T.EAP.DataService.Model.Query, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.EAP.DataService.Model.Query
{
    public static class NamespaceOfEAPDataServiceModelQuery
    {
    }
}
