// Stand-in for the namespace of the platform's query classes (Ufida.T.EAP.Dal.Querys), which 084 imports but none
// of whose types the parts here call: it holds no public type.
namespace Ufida.T.EAP.Dal.Querys
{
    internal static class NamespaceNote
    {
    }
}
