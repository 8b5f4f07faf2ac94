// Stand-in for the platform's warehouse archive service (Ufida.T.AA.Interface.IWarehouseService).
namespace Ufida.T.AA.Interface
{
    public interface IWarehouseService
    {
    }
}
