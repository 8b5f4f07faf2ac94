// The report module's namespaces that its files (and the report pages) import without taking a type from them here.
namespace Ufida.T.ST.Report.DTO
{
    public static class NamespaceOfReportDTO
    {
    }
}

namespace Ufida.T.ST.Report.BP
{
    public static class NamespaceOfReportBP
    {
    }
}

namespace Ufida.T.ST.Report.BP.StrategyPattern
{
    public static class NamespaceOfReportBPStrategyPattern
    {
    }
}
