// Stand-in for the platform namespace Ufida.T.Report.LANVAVIA.SimpleSearch.Common, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.Report.LANVAVIA.SimpleSearch.Common
{
    public static class NamespaceOfReportLANVAVIASimpleSearchCommon
    {
    }
}
