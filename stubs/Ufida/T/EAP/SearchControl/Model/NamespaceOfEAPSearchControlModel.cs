// Stand-in for the platform namespace Ufida.T.EAP.SearchControl.Model, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.EAP.SearchControl.Model
{
    public static class NamespaceOfEAPSearchControlModel
    {
    }
}
