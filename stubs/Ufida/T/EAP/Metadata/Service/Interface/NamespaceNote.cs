// Stand-in for the platform namespace Ufida.T.EAP.Metadata.Service.Interface, which 089 imports without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.Metadata.Service.Interface
{
    internal static class NamespaceNote
    {
    }
}
