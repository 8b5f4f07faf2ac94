// Stand-in for the platform namespace Ufida.T.BAP.Model, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.BAP.Model
{
    public static class NamespaceOfBAPModel
    {
    }
}
