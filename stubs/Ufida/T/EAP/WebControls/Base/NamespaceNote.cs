// Stand-in for the platform namespace Ufida.T.EAP.WebControls.Base, which 044 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.WebControls.Base
{
    internal static class NamespaceNote
    {
    }
}
