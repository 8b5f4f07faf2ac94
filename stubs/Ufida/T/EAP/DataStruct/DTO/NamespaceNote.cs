// Stand-in for the platform namespace Ufida.T.EAP.DataStruct.DTO, which 089 imports without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.DataStruct.DTO
{
    internal static class NamespaceNote
    {
    }
}
