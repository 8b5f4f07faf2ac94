// Stand-in for the platform's partner kinds as the retail archives filter them (Ufida.T.AA.DR.PartnerTypeEnum): enum item ids.
namespace Ufida.T.AA.DR
{
    public static class PartnerTypeEnum
    {
        public const string Customer = "Customer";
        public const string SupplierAndCustomer = "SupplierAndCustomer";
    }
}
