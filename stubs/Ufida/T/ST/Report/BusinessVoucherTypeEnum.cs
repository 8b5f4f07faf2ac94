// Stand-in for the supply-chain platform's voucher type codes (BusinessVoucherTypeEnum, by module): the SM_VoucherType codes the
// stock reports compare with. Which code each voucher has is this stand-in's numbering (the platform's list is not here).
namespace Ufida.T.ST.Report
{
    public static class BusinessVoucherTypeEnum
    {
        public static class ST
        {
            public const string PurchaseReceiveVoucher = "ST1001";
            public const string TransVoucher = "ST1031";
            public const string PeriodStartOfStock = "SYS0911";
            public const string PeriodStartReceiveVoucherEstimated = "SYS0932";
        }

        public static class PU
        {
            public const string PurchaseArrival = "PU02";
        }

        public static class SA
        {
            public const string SaleDelivery = "SA02";
        }
    }
}
