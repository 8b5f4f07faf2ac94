// Stand-in for the platform namespace Ufida.T.SM.VoucherSetting.DTO, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.SM.VoucherSetting.DTO
{
    public static class NamespaceOfSMVoucherSettingDTO
    {
    }
}
