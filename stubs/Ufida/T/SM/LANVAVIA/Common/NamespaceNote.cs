// Stand-in for the platform namespace Ufida.T.SM.LANVAVIA.Common, which 098 import(s) but none of whose types they call: it holds no public type.
namespace Ufida.T.SM.LANVAVIA.Common
{
    internal static class NamespaceNote
    {
    }
}
