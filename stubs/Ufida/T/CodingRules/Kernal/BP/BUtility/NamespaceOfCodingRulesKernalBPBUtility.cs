// Stand-in for the platform namespace Ufida.T.CodingRules.Kernal.BP.BUtility, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.CodingRules.Kernal.BP.BUtility
{
    public static class NamespaceOfCodingRulesKernalBPBUtility
    {
    }
}
