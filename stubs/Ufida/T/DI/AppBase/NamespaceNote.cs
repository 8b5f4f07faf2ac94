// Stand-in for the platform namespace Ufida.T.DI.AppBase, which 089 imports without taking a type from it: it holds no public type.
namespace Ufida.T.DI.AppBase
{
    internal static class NamespaceNote
    {
    }
}
