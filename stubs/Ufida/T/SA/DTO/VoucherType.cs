// Stand-in for the SA module's voucher type constants (Ufida.T.SA.DTO.VoucherType): each a VoucherTypeDTO whose id is
// made from its name (a stable uuid text), so the SQL and the tables can name it.
using System;
using System.Security.Cryptography;
using System.Text;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.SA.DTO
{
    public static class VoucherType
    {
        internal static string IdOf(string name)
        {
            using (MD5 md5 = MD5.Create())
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name))).ToString().ToUpperInvariant();
        }

        private static VoucherTypeDTO Of(string name)
        {
            return new VoucherTypeDTO(IdOf("VoucherType." + name), name);
        }

        public static readonly VoucherTypeDTO SaleOrder = Of("SaleOrder");
        public static readonly VoucherTypeDTO SaleDelivery = Of("SaleDelivery");
        public static readonly VoucherTypeDTO OrigSaleDelivery = Of("OrigSaleDelivery");
        public static readonly VoucherTypeDTO SaleInvoice = Of("SaleInvoice");
        public static readonly VoucherTypeDTO SaleOut = Of("SaleOut");
        public static readonly VoucherTypeDTO OrigSaleOut = Of("OrigSaleOut");
        public static readonly VoucherTypeDTO IncomeVoucher = Of("IncomeVoucher");
        public static readonly VoucherTypeDTO ExpenseVoucher = Of("ExpenseVoucher");
        public static readonly VoucherTypeDTO OtherDispatchVoucher = Of("OtherDispatchVoucher");
        public static readonly VoucherTypeDTO OtherReceive = Of("OtherReceive");
        public static readonly VoucherTypeDTO PurchaseRequisition = Of("PurchaseRequisition");
        public static readonly VoucherTypeDTO PurchaseOrder = Of("PurchaseOrder");
        public static readonly VoucherTypeDTO PurchaseArrival = Of("PurchaseArrival");
        public static readonly VoucherTypeDTO OrigPurchaseArrival = Of("OrigPurchaseArrival");
        public static readonly VoucherTypeDTO PurchaseInvoice = Of("PurchaseInvoice");
        public static readonly VoucherTypeDTO PurchaseReceive = Of("PurchaseReceive");
        public static readonly VoucherTypeDTO OrigPurchaseReceive = Of("OrigPurchaseReceive");
        public static readonly VoucherTypeDTO ConsignManufactureOrder = Of("ConsignManufactureOrder");
        public static readonly VoucherTypeDTO ConsignManufactureSettleVoucher = Of("ConsignManufactureSettleVoucher");
        public static readonly VoucherTypeDTO DelegateReceiveVoucher = Of("DelegateReceiveVoucher");
        public static readonly VoucherTypeDTO DelegateDispatchVoucher = Of("DelegateDispatchVoucher");
        public static readonly VoucherTypeDTO ManufactureOrder = Of("ManufactureOrder");
        public static readonly VoucherTypeDTO ProductReceive = Of("ProductReceive");
        public static readonly VoucherTypeDTO MaterialDispatch = Of("MaterialDispatch");
        public static readonly VoucherTypeDTO ArapReceive = Of("ArapReceive");
        public static readonly VoucherTypeDTO ArapPayment = Of("ArapPayment");
        public static readonly VoucherTypeDTO ArapReciveToPayment = Of("ArapReciveToPayment");
        public static readonly VoucherTypeDTO ArapPreReciveToRecive = Of("ArapPreReciveToRecive");
        public static readonly VoucherTypeDTO ArapReciveToRecive = Of("ArapReciveToRecive");
        public static readonly VoucherTypeDTO ArapPrePaymentToPayment = Of("ArapPrePaymentToPayment");
        public static readonly VoucherTypeDTO ArapPaymentToPayment = Of("ArapPaymentToPayment");
    }
}
