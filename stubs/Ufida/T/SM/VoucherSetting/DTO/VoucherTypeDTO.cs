// Stand-in for the platform's voucher type (Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO): a row of SM_VoucherType, id and name.
using System;

namespace Ufida.T.SM.VoucherSetting.DTO
{
    [Serializable]
    public class VoucherTypeDTO
    {
        public VoucherTypeDTO()
        {
        }

        public VoucherTypeDTO(string id, string name)
        {
            ID = id;
            Name = name;
        }

        /// <summary>The SM_VoucherType id as text.</summary>
        public string ID { get; set; }
        public string Name { get; set; }
        public string VoucherName { get; set; }
        public bool IsNeedAudit { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
