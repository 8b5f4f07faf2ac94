// Stand-in for the platform namespace Ufida.T.EAP.Udf, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.EAP.Udf
{
    public static class NamespaceOfEAPUdf
    {
    }
}
