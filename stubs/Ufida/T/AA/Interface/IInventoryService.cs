// Stand-in for the platform's inventory (item) service (Ufida.T.AA.Interface.IInventoryService).
using System.Collections.Generic;
using Ufida.T.AA.DTO;

namespace Ufida.T.AA.Interface
{
    public interface IInventoryService
    {
        public Ufida.T.EAP.Data.UFTable FindTable(string fields, string where);
        public Ufida.T.AA.DTO.InventoryDTO FindById(object id);
        /// <summary>The inventories that meet the condition, with the fields named (and their references to that level).</summary>
        System.Collections.IList FindListWithLevel(string fields, string where, int level);
        public Ufida.T.AA.DTO.InventoryDTO FindFirst(out int count, Ufida.T.AA.DTO.InventoryDTO dto, string whereOql, int level);
        public System.Collections.IList FindList(string whereOql);
        /// <summary>The items of the free-item enumeration (eap_enum.name = codeFrom) not chosen for the inventory.</summary>
        IList<FreeItemsAvailableDTO> GetFreeEnumAvail(string codeFrom, string idInventory);

        /// <summary>The items of the free-item enumeration chosen for the inventory.</summary>
        IList<FreeItemsAvailableDTO> GetFreeEnumGotten(string codeFrom, string idInventory);

        /// <summary>Keeps the chosen items (comma-separated item ids in chosen) as the inventory's; the others (available) are not chosen.</summary>
        void SetFreeItemsAvailable(string available, string chosen, string codeFrom, string idInventory);
    }
}
