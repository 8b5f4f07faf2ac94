// Stand-in for the platform namespace Ufida.T.DBLayer.Metadata, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.DBLayer.Metadata
{
    public static class NamespaceOfDBLayerMetadata
    {
    }
}
