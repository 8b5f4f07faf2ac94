// Stand-in for the platform namespace Ufida.T.EAP.WebControls.LANVAVIAReport, which 062 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.EAP.WebControls.LANVAVIAReport
{
    internal static class NamespaceNote
    {
    }
}
