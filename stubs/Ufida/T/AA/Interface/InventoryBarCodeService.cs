// Stand-in implementation of the inventory barcode service (IInventoryBarCodeService): the barcodes are rows of aa_invbarcode.
using Ufida.T.EAP.Dal;

namespace Ufida.T.AA.Interface
{
    public class InventoryBarCodeService : IInventoryBarCodeService
    {
        /// <summary>The fields of the barcodes that meet the condition.</summary>
        public Ufida.T.EAP.Data.UFTable FindTable(string fields, string where)
        {
            return new Ufida.T.EAP.Data.UFTable(DBSessionFactory.getDBSession().findDataTable("select " + fields + " from aa_invbarcode" + (string.IsNullOrEmpty(where) ? "" : " where " + where)));
        }
    }
}
