// Stand-in for the platform namespace Ufida.T.IDE.SystemObject, which 089 imports without taking a type from it: it holds no public type.
namespace Ufida.T.IDE.SystemObject
{
    internal static class NamespaceNote
    {
    }
}
