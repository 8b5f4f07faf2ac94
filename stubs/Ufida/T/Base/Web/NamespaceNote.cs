// Stand-in for the platform namespace Ufida.T.Base.Web, which 005 import without taking a type from it: it holds no public type.
namespace Ufida.T.Base.Web
{
    internal static class NamespaceNote
    {
    }
}
