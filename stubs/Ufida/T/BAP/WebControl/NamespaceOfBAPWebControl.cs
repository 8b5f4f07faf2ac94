// Stand-in for the platform namespace Ufida.T.BAP.WebControl, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.BAP.WebControl
{
    public static class NamespaceOfBAPWebControl
    {
    }
}
