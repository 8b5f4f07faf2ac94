// Stand-in for the platform namespace Ufida.T.EAP.WebControls.LANVAVIA, which 046 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.WebControls.LANVAVIA
{
    internal static class NamespaceNote
    {
    }
}
