// Stand-in for the platform namespace Ufida.T.Approval.DTO, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.Approval.DTO
{
    public static class NamespaceOfApprovalDTO
    {
    }
}
