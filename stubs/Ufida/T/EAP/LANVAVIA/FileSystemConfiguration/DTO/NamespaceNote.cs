// Stand-in for the platform namespace Ufida.T.EAP.LANVAVIA.FileSystemConfiguration.DTO, which 089 imports without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.LANVAVIA.FileSystemConfiguration.DTO
{
    internal static class NamespaceNote
    {
    }
}
