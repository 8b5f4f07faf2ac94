// Stand-in for the platform's editable grid (TongGrid) service (Ufida.T.EAP.Interface.ITongGridService): a grid of its own (an
// edit table, no voucher) is a row of eap_vouchertable with its columns in eap_vouchertablecolumn, written by the DTO persister.
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Interface
{
    public class TongGridService : ITongGridService
    {
        /// <summary>Writes the grid and its columns as each one's status says (new, changed, deleted).</summary>
        public void SaveTableInfo(Ufida.T.EAP.SystemObject.TongGrid.TableInfo tableInfo)
        {
            new NewDTOPersister().SaveMultilayer(tableInfo);
        }
    }
}
