// Stand-in for the platform namespace Ufida.T.LANVAVIA.XmlHelper, which 040 imports but none of whose types it calls: it holds no public type.
namespace Ufida.T.LANVAVIA.XmlHelper
{
    internal static class NamespaceNote
    {
    }
}
