// Stand-in for the platform namespace Ufida.T.BAP.Web.Base.workbench, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.BAP.Web.Base.workbench
{
    public static class NamespaceOfBAPWebBaseworkbench
    {
    }
}
