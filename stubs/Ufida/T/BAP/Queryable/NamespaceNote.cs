// Stand-in for the platform namespace Ufida.T.BAP.Queryable, which 098 import(s) but none of whose types they call: it holds no public type.
namespace Ufida.T.BAP.Queryable
{
    internal static class NamespaceNote
    {
    }
}
