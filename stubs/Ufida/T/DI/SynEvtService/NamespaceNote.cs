// Stand-in for the platform namespace Ufida.T.DI.SynEvtService, which 089 imports without taking a type from it: it holds no public type.
namespace Ufida.T.DI.SynEvtService
{
    internal static class NamespaceNote
    {
    }
}
