// The SA report module's namespaces that these pages import without taking a type from them: these classes only let the imports resolve.
namespace Ufida.T.SA.Report.Business { static class NamespaceOfSAReportBusiness { } }
namespace Ufida.T.SA.Report.DTO { static class NamespaceOfSAReportDTO { } }
namespace Ufida.T.SA.Report.DTO.SaleOrderExecuteRpt { static class NamespaceOfSaleOrderExecuteRpt { } }
namespace Ufida.T.SA.Report.DTO.SaleOrderOverviewExecuteRpt { static class NamespaceOfSaleOrderOverviewExecuteRpt { } }
namespace Ufida.T.SA.Report.DTO.SaleUserExTemp { static class NamespaceOfSaleUserExTemp { } }
namespace Ufida.T.SA.Report.LANVAVIA.Requests { static class NamespaceOfRequests { } }
namespace Ufida.T.SA.Report.LANVAVIA.Responses { static class NamespaceOfResponses { } }
namespace Ufida.T.SA.Report.Table { static class NamespaceOfSAReportTable { } }
