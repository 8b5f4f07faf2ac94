// Stand-in for the platform namespace Ufida.T.BAP.WCFServiceTest.ContractReportService, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.BAP.WCFServiceTest.ContractReportService
{
    public static class NamespaceOfBAPWCFServiceTestContractReportService
    {
    }
}
