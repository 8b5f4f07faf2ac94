// Stand-in for the platform namespace Ufida.T.EAP.Metadata.Service, which 016 import without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.Metadata.Service
{
    internal static class NamespaceNote
    {
    }
}
