// Stand-in implementation of the partner inventory code service (IInventoryMutiCodeStrategyService): a partner's codes and names of
// inventories are rows of aa_inventorymuticode.
using System.Data;
using Ufida.T.AA.DTO.PriceStrategy;
using Ufida.T.EAP.Dal;

namespace Ufida.T.AA.Interface.PriceStrategy
{
    public class InventoryMutiCodeStrategyService : IInventoryMutiCodeStrategyService
    {
        public object GetInventoryMutiCodeExist(string partnerId, string idInventory, string idUnit)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@idpartner", partnerId ?? "");
            session.addParamenter("@idinventory", idInventory ?? "");
            session.addParamenter("@idunit", idUnit ?? "");
            return session.findValue("select id from aa_inventorymuticode where idpartner = @idpartner and idinventory = @idinventory and (idunit is null or idunit = @idunit)");
        }

        public InventoryMutiCodeDTO FindById(object id)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", System.Convert.ToString(id));
            DataTable table = session.findDataTable("select id, code, name from aa_inventorymuticode where id = @id");
            return table.Rows.Count == 0 ? null : new InventoryMutiCodeDTO { ID = table.Rows[0]["id"], Code = table.Rows[0]["code"] as string, Name = table.Rows[0]["name"] as string };
        }
    }
}
