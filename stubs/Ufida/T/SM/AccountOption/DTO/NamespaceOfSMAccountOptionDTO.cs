// Stand-in for the platform namespace Ufida.T.SM.AccountOption.DTO, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.SM.AccountOption.DTO
{
    public static class NamespaceOfSMAccountOptionDTO
    {
    }
}
