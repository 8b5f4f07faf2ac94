// Stand-in for the platform namespace Ufida.T.LANVAVIA.Base, which 028 import(s) but none of whose types they call: it holds no public type.
namespace Ufida.T.LANVAVIA.Base
{
    internal static class NamespaceNote
    {
    }
}
