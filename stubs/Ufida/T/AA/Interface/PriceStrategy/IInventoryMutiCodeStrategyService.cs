// Stand-in for the platform archives' partner inventory code service (Ufida.T.AA.Interface.PriceStrategy.IInventoryMutiCodeStrategyService).
using Ufida.T.AA.DTO.PriceStrategy;

namespace Ufida.T.AA.Interface.PriceStrategy
{
    public interface IInventoryMutiCodeStrategyService
    {
        /// <summary>The id of the partner's own code for the inventory in that unit, null when it has none.</summary>
        object GetInventoryMutiCodeExist(string partnerId, string idInventory, string idUnit);
        InventoryMutiCodeDTO FindById(object id);
    }
}
