// Stand-in for the platform namespace Ufida.T.SM.Base.UI, which 028 import(s) but none of whose types they call: it holds no public type.
namespace Ufida.T.SM.Base.UI
{
    internal static class NamespaceNote
    {
    }
}
