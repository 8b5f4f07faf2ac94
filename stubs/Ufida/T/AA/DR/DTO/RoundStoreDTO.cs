// Stand-in for the round-store (stores served together) DTO of the platform's retail archives (Ufida.T.AA.DR.DTO.RoundStoreDTO): a
// row of a store's round-store details, naming the other store.
using System;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class RoundStoreDTO : Ufida.T.EAP.Domains.DTO
    {
        public StoreDTO RoundStore { get; set; }
    }
}
