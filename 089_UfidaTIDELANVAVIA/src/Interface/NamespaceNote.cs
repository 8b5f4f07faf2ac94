// The namespace Ufida.T.IDE.Interface.DTO, which VoucherTableColumnEditController imports without taking a type from it (kept here, as a
// namespace beside 059 would hide the type DTO in 059 own files): it holds no public type.
namespace Ufida.T.IDE.Interface.DTO
{
    internal static class NamespaceNote
    {
    }
}
