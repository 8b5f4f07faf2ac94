// Stand-in for the platform namespace Ufida.T.DI.LANVAVIA.Import.Web, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.DI.LANVAVIA.Import.Web
{
    public static class NamespaceOfDILANVAVIAImportWeb
    {
    }
}
