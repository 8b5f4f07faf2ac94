// Stand-in for the platform namespace Ufida.T.AA.BaseProfile, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.AA.BaseProfile
{
    public static class NamespaceOfAABaseProfile
    {
    }
}
