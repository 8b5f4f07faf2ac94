// Stand-in for the platform namespace Ufida.T.Composition, which 089 imports without taking a type from it: it holds no public type.
namespace Ufida.T.Composition
{
    internal static class NamespaceNote
    {
    }
}
