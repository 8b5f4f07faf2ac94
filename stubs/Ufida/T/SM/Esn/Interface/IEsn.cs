// Stand-in for the platform's enterprise-social-network service (Ufida.T.SM.Esn.Interface.IEsn).
using Ufida.T.AA.DTO;

namespace Ufida.T.SM.Esn.Interface
{
    public interface IEsn
    {
        PartnerDTO FindPartnerByUserID(string userId);
    }
}
