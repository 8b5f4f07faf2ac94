// Stand-in for the platform namespace Ufida.T.BAP.Lib.Report.Common, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.BAP.Lib.Report.Common
{
    public static class NamespaceOfBAPLibReportCommon
    {
    }
}
