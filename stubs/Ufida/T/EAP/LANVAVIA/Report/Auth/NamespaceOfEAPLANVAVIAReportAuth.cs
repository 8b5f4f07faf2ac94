// Stand-in for the platform namespace Ufida.T.EAP.LANVAVIA.Report.Auth, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.EAP.LANVAVIA.Report.Auth
{
    public static class NamespaceOfEAPLANVAVIAReportAuth
    {
    }
}
