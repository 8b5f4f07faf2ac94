// Stand-in for the platform's marketing organisation service interface (Ufida.T.AA.Interface.IMarketingOrganService).
namespace Ufida.T.AA.Interface
{
    public interface IMarketingOrganService
    {
    }
}
