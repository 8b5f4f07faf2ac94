// Stand-in for the platform's marketing organisation service interface (Ufida.T.AA.Interface.IMarketingOrganService).
namespace Ufida.T.AA.Interface
{
    public interface IMarketingOrganService
    {
        /// <summary>The organisations matching the where-fragment (fields written "MarketingOrganDTO.X").</summary>
        System.Collections.IList FindList(string selectFields, string where);
        Ufida.T.EAP.Domains.DTO FindById(System.Guid id);
        Ufida.T.EAP.Data.UFTable FindTable(string selectFields, string where);
    }
}
