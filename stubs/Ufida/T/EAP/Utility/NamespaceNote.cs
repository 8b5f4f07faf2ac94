// Stand-in for the platform namespace Ufida.T.EAP.Utility, which 003 import without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.Utility
{
    internal static class NamespaceNote
    {
    }
}
