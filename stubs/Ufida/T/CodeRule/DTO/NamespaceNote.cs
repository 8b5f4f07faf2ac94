// Stand-in for the platform namespace Ufida.T.CodeRule.DTO, which 005 import without taking a type from it: it holds no public type.
namespace Ufida.T.CodeRule.DTO
{
    internal static class NamespaceNote
    {
    }
}
