// Stand-in for the platform namespace Ufida.T.SA.Report.LANVAVIA.Responses, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.SA.Report.LANVAVIA.Responses
{
    public static class NamespaceOfSAReportLANVAVIAResponses
    {
    }
}
