// Stand-in for the platform namespace Ufida.T.IDE.Client.Common, which 089 imports without taking a type from it: it holds no public type.
namespace Ufida.T.IDE.Client.Common
{
    internal static class NamespaceNote
    {
    }
}
