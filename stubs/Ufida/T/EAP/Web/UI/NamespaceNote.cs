// Stand-in for the platform namespace Ufida.T.EAP.Web.UI, which 005 import without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.Web.UI
{
    internal static class NamespaceNote
    {
    }
}
