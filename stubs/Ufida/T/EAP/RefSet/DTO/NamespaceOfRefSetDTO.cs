// Stand-in for the platform namespace Ufida.T.EAP.RefSet.DTO, which 087 imports without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.EAP.RefSet.DTO
{
    public static class NamespaceOfRefSetDTO
    {
    }
}
