// Stand-in for the platform namespace Ufida.T.EAP.Report.DTO.LANVAVIA, which 089 imports without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.Report.DTO.LANVAVIA
{
    internal static class NamespaceNote
    {
    }
}
