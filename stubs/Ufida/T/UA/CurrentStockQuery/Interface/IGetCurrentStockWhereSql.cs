// Stand-in for the current-stock query's condition service (Ufida.T.UA.CurrentStockQuery.Interface.IGetCurrentStockWhereSql): the SQL condition a calling page's DTO stands for.
namespace Ufida.T.UA.CurrentStockQuery.Interface
{
    public interface IGetCurrentStockWhereSql
    {
        string GetCurrentStockWhereSql(Ufida.T.EAP.Domains.DTO dto);
    }
}
