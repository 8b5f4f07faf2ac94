// Stand-in for the platform archives' inventory barcode service (Ufida.T.AA.Interface.IInventoryBarCodeService).
namespace Ufida.T.AA.Interface
{
    public interface IInventoryBarCodeService
    {
        Ufida.T.EAP.Data.UFTable FindTable(string fields, string where);
    }
}
