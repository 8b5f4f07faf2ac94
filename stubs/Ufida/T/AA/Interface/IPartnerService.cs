// Stand-in for the platform's partner (customer/vendor) archive service (Ufida.T.AA.Interface.IPartnerService).
using Ufida.T.AA.DTO;

namespace Ufida.T.AA.Interface
{
    public interface IPartnerService
    {
        PartnerDTO FindById(object id);
    }
}
