// Stand-in for the platform namespace Ufida.T.EAP.Messages, which 003 import without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.Messages
{
    internal static class NamespaceNote
    {
    }
}
