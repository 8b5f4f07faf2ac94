// Stand-in for the platform namespace Ufida.T.Core.Collections, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.Core.Collections
{
    public static class NamespaceOfCoreCollections
    {
    }
}
