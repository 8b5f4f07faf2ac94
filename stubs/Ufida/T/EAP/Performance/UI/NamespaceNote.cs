// Stand-in for the platform namespace Ufida.T.EAP.Performance.UI, which 089 imports without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.Performance.UI
{
    internal static class NamespaceNote
    {
    }
}
