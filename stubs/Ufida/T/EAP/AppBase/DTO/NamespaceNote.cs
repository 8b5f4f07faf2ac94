// Stand-in for the platform namespace Ufida.T.EAP.AppBase.DTO, which 089 imports without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.AppBase.DTO
{
    internal static class NamespaceNote
    {
    }
}
