// Stand-in for the platform's reader of archive records by id (Ufida.T.LANVAVIA.Util.GetAAData): the row of the archive's table, as its DTO.
using System;
using System.Data;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;

namespace Ufida.T.LANVAVIA.Util
{
    public static class GetAAData
    {
        public static InventoryDTO GetInventoryDTO(object id) { return Find<InventoryDTO>("aa_inventory", id); }
        public static SettleStyleDTO GetSettleStyleDTO(object id) { return Find<SettleStyleDTO>("aa_settlestyle", id); }
        public static WarehouseDTO GetWarehouseDTO(object id) { return Find<WarehouseDTO>("aa_warehouse", id); }
        public static BankAccountDTO GetBankAccountDTO(object id) { return Find<BankAccountDTO>("aa_bankaccount", id); }

        private static T Find<T>(string table, object id) where T : Ufida.T.EAP.Domains.DTO, new()
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", Convert.ToString(id));
            DataTable rows = session.findDataTable("select * from " + table + " where id = @id");
            // each column into the property of its name, as its type (the persister's filling)
            return rows.Rows.Count == 0 ? null : (T)Ufida.T.EAP.Domains.NewDTOPersister.Fill(typeof(T), rows.Rows[0], 1);
        }
    }
}
