// Stand-in for the platform namespace Ufida.T.EAP.UFWeb.UI, which 028 import(s) but none of whose types they call: it holds no public type.
namespace Ufida.T.EAP.UFWeb.UI
{
    internal static class NamespaceNote
    {
    }
}
