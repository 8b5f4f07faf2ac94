// Stand-in for the platform namespace Ufida.T.BAP.QueryExt, which 089 imports without taking a type from it: it holds no public type.
namespace Ufida.T.BAP.QueryExt
{
    internal static class NamespaceNote
    {
    }
}
