// Stand-in for the platform namespace Ufida.T.EAP.Web.ExportDisplay, which 005 import without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.Web.ExportDisplay
{
    internal static class NamespaceNote
    {
    }
}
