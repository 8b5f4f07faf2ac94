// Stand-in for the batch member creation DTO of the platform's retail archives (Ufida.T.AA.DR.DTO.MemberBatchAddDTO): how many
// members of a level (and store) to make, with the password and dates they start with.
using System;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class MemberBatchAddDTO : Ufida.T.EAP.Domains.DTO
    {
        public MemberTypeDTO MemberType { get; set; }
        public StoreDTO Store { get; set; }
        public int Quantity { get; set; }
        public string Password { get; set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime ExpirationDate { get; set; }
    }
}
