// Stand-in for the platform namespace Ufida.T.DI.LANVAVIA.Config, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.DI.LANVAVIA.Config
{
    public static class NamespaceOfDILANVAVIAConfig
    {
    }
}
