// Stand-in for the platform namespace Ufida.T.EAP.Messages.Utility, which 003 import without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.Messages.Utility
{
    internal static class NamespaceNote
    {
    }
}
