// Stand-in for the platform namespace EAP.Voucher.CtrlSolution, which the parts import without taking a type from it: this class only lets the import resolve.
namespace EAP.Voucher.CtrlSolution
{
    public static class NamespaceOfEAPVoucherCtrlSolution
    {
    }
}
