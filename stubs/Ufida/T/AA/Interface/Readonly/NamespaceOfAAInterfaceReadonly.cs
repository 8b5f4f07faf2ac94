// Stand-in for the platform namespace Ufida.T.AA.Interface.Readonly, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.AA.Interface.Readonly
{
    public static class NamespaceOfAAInterfaceReadonly
    {
    }
}
