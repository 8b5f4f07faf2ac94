// Stand-in for the platform namespace Ufida.T.Performance, which 089 imports without taking a type from it: it holds no public type.
namespace Ufida.T.Performance
{
    internal static class NamespaceNote
    {
    }
}
