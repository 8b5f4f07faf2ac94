// Stand-in for the namespace of the platform's metadata interfaces (Ufida.T.EAP.MDD.Interface), which 084 imports but
// none of whose types the parts here call: it holds no public type.
namespace Ufida.T.EAP.MDD.Interface
{
    internal static class NamespaceNote
    {
    }
}
