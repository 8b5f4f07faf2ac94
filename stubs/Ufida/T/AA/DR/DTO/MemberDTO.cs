// Stand-in for the member DTO of the platform's archives module (Ufida.T.AA.DR.DTO.MemberDTO).
using System;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class MemberDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Password { get; set; }
        public string CardCode { get; set; }
        public Ufida.T.EAP.Domains.EnumItem MemberState { get; set; }
        public MemberTypeDTO MemberType { get; set; }
        public StoreDTO Store { get; set; }
        public Ufida.T.AA.DTO.DistrictDTO District { get; set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        /// <summary>The birth date, as text (yyyy-MM-dd).</summary>
        public string BirthDate { get; set; }
        /// <summary>The stored balance, kept encrypted.</summary>
        public string BalanceStorage { get; set; }
        public decimal? BalanceInteForStorage { get; set; }
        public bool IsWritedCard { get; set; }
        public bool IsAutoPartner { get; set; }
        public object SourceVoucherType { get; set; }
    }
}
