// Stand-in for the platform namespace Ufida.T.LANVAVIA.Base.Web.Script, which 005 import without taking a type from it: it holds no public type.
namespace Ufida.T.LANVAVIA.Base.Web.Script
{
    internal static class NamespaceNote
    {
    }
}
