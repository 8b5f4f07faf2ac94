// Stand-in for the platform namespace Ufida.T.EAP.SearchControl.Presenter, which 044 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.SearchControl.Presenter
{
    internal static class NamespaceNote
    {
    }
}
