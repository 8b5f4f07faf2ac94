// Namespace that 088 imports and that holds none of the types it uses: it holds no public type.
namespace Ufida.T.IDE.BP.SearchUtils
{
    internal static class NamespaceNote
    {
    }
}
