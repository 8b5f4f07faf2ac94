// Stand-in for the platform namespace Ufida.T.SA.DTO.Response, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.SA.DTO.Response
{
    public static class NamespaceOfSADTOResponse
    {
    }
}
