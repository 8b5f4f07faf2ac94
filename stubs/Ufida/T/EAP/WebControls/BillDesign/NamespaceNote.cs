// Stand-in for the platform namespace Ufida.T.EAP.WebControls.BillDesign, which 036 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.WebControls.BillDesign
{
    internal static class NamespaceNote
    {
    }
}
