// Stand-in for the platform namespace Ufida.T.BAP.BA.DTO, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.BAP.BA.DTO
{
    public static class NamespaceOfBAPBADTO
    {
    }
}
