// Stand-in for the platform archives' item class service (Ufida.T.AA.Interface.IInventoryClassService).
namespace Ufida.T.AA.Interface
{
    public interface IInventoryClassService
    {
        /// <summary>The fields of the item classes (AA_InventoryClass) that meet the condition.</summary>
        Ufida.T.EAP.Data.UFTable FindTable(string fields, string where);
    }
}
