// Stand-in for the platform namespace Ufida.T.EAP.Report.Util, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.EAP.Report.Util
{
    public static class NamespaceOfEAPReportUtil
    {
    }
}
