// Stand-in implementation of the inventory service: the enumeration items chosen for an inventory's free item are rows of
// aa_freeitemsavailable (inventory, enumeration name, item id).
using System.Collections.Generic;
using System.Data;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;

namespace Ufida.T.AA.Interface
{
    public class InventoryService : IInventoryService
    {
        /// <summary>The fields of the items (AA_Inventory) that meet the condition.</summary>
        public Ufida.T.EAP.Data.UFTable FindTable(string fields, string where)
        {
            return new Ufida.T.EAP.Data.UFTable(DBSessionFactory.getDBSession().findDataTable("select " + fields + " from aa_inventory" + (string.IsNullOrWhiteSpace(where) ? "" : " where " + where)));
        }
        /// <summary>The item with its barcodes (aa_invbarcode), null if none.</summary>
        public Ufida.T.AA.DTO.InventoryDTO FindById(object id)
        {
            return (Ufida.T.AA.DTO.InventoryDTO)new Ufida.T.EAP.Domains.NewDTOPersister().SearchByID(new Ufida.T.AA.DTO.InventoryDTO(), id);
        }
        /// <summary>The first item that meets the OQL condition (null if none); count is how many do.</summary>
        public Ufida.T.AA.DTO.InventoryDTO FindFirst(out int count, Ufida.T.AA.DTO.InventoryDTO dto, string whereOql, int level)
        {
            System.Collections.IList list = new Ufida.T.EAP.Domains.NewDTOPersister().Search(dto, new Ufida.T.EAP.Domains.OqlCommand { WhereOql = whereOql });
            count = list.Count;
            return count == 0 ? null : (Ufida.T.AA.DTO.InventoryDTO)list[0];
        }
        /// <summary>The items that meet the condition (the persister reads their own fields and references).</summary>
        public System.Collections.IList FindListWithLevel(string fields, string where, int level)
        {
            return FindList(where);
        }
        /// <summary>The items that meet the condition, each with its barcodes.</summary>
        public System.Collections.IList FindList(string whereOql)
        {
            return Ufida.T.EAP.Domains.NewDTOPersister.Find(typeof(Ufida.T.AA.DTO.InventoryDTO), null, whereOql, 2);
        }
        public IList<FreeItemsAvailableDTO> GetFreeEnumAvail(string codeFrom, string idInventory)
        {
            return Items(codeFrom, idInventory, "not exists");
        }

        public IList<FreeItemsAvailableDTO> GetFreeEnumGotten(string codeFrom, string idInventory)
        {
            return Items(codeFrom, idInventory, "exists");
        }

        public void SetFreeItemsAvailable(string available, string chosen, string codeFrom, string idInventory)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.beginTransaction();
            try
            {
                session.addParamenter("@idinventory", idInventory ?? "");
                session.addParamenter("@enumname", codeFrom ?? "");
                session.executeNonQuery("delete from aa_freeitemsavailable where idinventory = @idinventory and enumname = @enumname");
                foreach (string id in (chosen ?? "").Split(','))
                {
                    if (id.Trim().Length == 0)
                        continue;
                    session.addParamenter("@idinventory", idInventory ?? "");
                    session.addParamenter("@enumname", codeFrom ?? "");
                    session.addParamenter("@idenumitem", id.Trim());
                    session.executeNonQuery("insert into aa_freeitemsavailable (idinventory, enumname, idenumitem) values (@idinventory, @enumname, @idenumitem)");
                }
                session.commit();
            }
            catch
            {
                session.rollback();
                throw;
            }
        }

        private static IList<FreeItemsAvailableDTO> Items(string codeFrom, string idInventory, string chosen)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@enumname", codeFrom ?? "");
            session.addParamenter("@idinventory", idInventory ?? "");
            var items = new List<FreeItemsAvailableDTO>();
            foreach (DataRow row in session.findDataTable("select i.id, i.name from eap_enumitem i join eap_enum e on upper(e.id) = upper(i.idenum) where upper(e.name) = upper(@enumname) and "
                + chosen + " (select 1 from aa_freeitemsavailable a where a.idinventory = @idinventory and upper(a.enumname) = upper(@enumname) and a.idenumitem = i.id) order by i.code").Rows)
                items.Add(new FreeItemsAvailableDTO { IdEnumitem = row["id"], Name = row["name"] as string });
            return items;
        }
    }
}
