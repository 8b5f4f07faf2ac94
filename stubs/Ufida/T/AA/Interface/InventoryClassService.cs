// Stand-in implementation of the item class service: the classes are rows of AA_InventoryClass.
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.AA.Interface
{
    public class InventoryClassService : IInventoryClassService
    {
        public UFTable FindTable(string fields, string where)
        {
            return new UFTable(DBSessionFactory.getDBSession().findDataTable("select " + fields + " from aa_inventoryclass" + (string.IsNullOrEmpty(where) ? "" : " where " + where)));
        }
    }
}
