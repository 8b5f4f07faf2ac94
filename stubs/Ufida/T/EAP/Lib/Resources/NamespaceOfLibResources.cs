// Stand-in for the platform namespace Ufida.T.EAP.Lib.Resources, which 087 imports without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.EAP.Lib.Resources
{
    public static class NamespaceOfLibResources
    {
    }
}
