// Stand-in for the platform namespace Ufida.T.EAP.LANVAVIA.Menu.XmlHandler, which 089 imports without taking a type from it: it holds no public type.
namespace Ufida.T.EAP.LANVAVIA.Menu.XmlHandler
{
    internal static class NamespaceNote
    {
    }
}
