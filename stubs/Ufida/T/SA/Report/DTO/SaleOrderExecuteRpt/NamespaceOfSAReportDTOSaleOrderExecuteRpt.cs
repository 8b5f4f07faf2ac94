// Stand-in for the platform namespace Ufida.T.SA.Report.DTO.SaleOrderExecuteRpt, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.SA.Report.DTO.SaleOrderExecuteRpt
{
    public static class NamespaceOfSAReportDTOSaleOrderExecuteRpt
    {
    }
}
