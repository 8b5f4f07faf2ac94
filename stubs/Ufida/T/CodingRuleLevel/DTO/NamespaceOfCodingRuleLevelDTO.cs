// Stand-in for the platform namespace Ufida.T.CodingRuleLevel.DTO, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.CodingRuleLevel.DTO
{
    public static class NamespaceOfCodingRuleLevelDTO
    {
    }
}
