// Stand-in for the platform's store service (Ufida.T.AA.DR.Interface.IStore).
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.Base;

namespace Ufida.T.AA.DR.Interface
{
    public interface IStore : IEntityService<StoreDTO>, IEntityFindService<StoreDTO>
    {
        /// <summary>The marketing organisation a new store goes under, from the tree node chosen.</summary>
        object GetEndNode(string nodeValue);
        Ufida.T.AA.DTO.PartnerDTO GetPartnerDTO(object idMarketingOrgan);
        void DoMarketingOrgans(ref StoreDTO store);
        void ValidateImportStore(StoreDTO store);
    }
}
