// Stand-in for the platform namespace Ufida.T.SM.Base, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.SM.Base
{
    public static class NamespaceOfSMBase
    {
    }
}
