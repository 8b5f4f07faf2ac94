// Stand-in for the platform namespace Ufida.T.EAP.RefSet.Interface, which 087 imports without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.EAP.RefSet.Interface
{
    public static class NamespaceOfRefSetInterface
    {
    }
}
