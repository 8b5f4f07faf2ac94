// Stand-in for the platform's voucher design service interface (Ufida.T.EAP.Interface.IVoucherDesignService).
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.EAP.Interface
{
    public interface IVoucherDesignService
    {
        FreeItemInfo GetFreeItemInfoByName(string name);
    }
}
