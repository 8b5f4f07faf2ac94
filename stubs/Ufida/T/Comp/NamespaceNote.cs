// Stand-in for the platform namespace Ufida.T.Comp, which 016 import without taking a type from it: it holds no public type.
namespace Ufida.T.Comp
{
    internal static class NamespaceNote
    {
    }
}
