// The report pages' namespace for the current-stock query that their files import without taking a type from it here.
namespace Ufida.T.ST.Report.LANVAVIA.CurrentStockQuery
{
}
