// Stand-in for the platform namespace Ufida.T.EAP.Environment.Web.Query, which 005 import without taking a type from it; with it, code in the namespace Ufida.T.EAP writes System.Environment for the framework's class: it holds no public type.
namespace Ufida.T.EAP.Environment.Web.Query
{
    internal static class NamespaceNote
    {
    }
}
