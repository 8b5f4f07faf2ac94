// Stand-in for the platform namespace Ufida.T.EAP.Security, which 098 import(s) but none of whose types they call: it holds no public type.
namespace Ufida.T.EAP.Security
{
    internal static class NamespaceNote
    {
    }
}
