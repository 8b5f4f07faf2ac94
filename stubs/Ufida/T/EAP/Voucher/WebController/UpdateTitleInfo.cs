// Stand-in for the platform's field-title change of the card designer (Ufida.T.EAP.Voucher.WebController.UpdateTitleInfo): the new
// title of one DTO property on a card, for every card showing that property.
using System;

namespace Ufida.T.EAP.Voucher.WebController
{
    [Serializable]
    public class UpdateTitleInfo
    {
        public Guid ID { get; set; }
        public string VoucherName { get; set; }
        public string DtoName { get; set; }
        public string DTOProp { get; set; }
        public string Title { get; set; }
    }
}
