// Stand-in for the platform namespace Ufida.T.EAP.Itf.Report, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.EAP.Itf.Report
{
    public static class NamespaceOfEAPItfReport
    {
    }
}
