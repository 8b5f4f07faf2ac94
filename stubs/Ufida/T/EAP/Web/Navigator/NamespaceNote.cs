// Stand-in for the platform namespace Ufida.T.EAP.Web.Navigator, which 005 import without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.Web.Navigator
{
    internal static class NamespaceNote
    {
    }
}
