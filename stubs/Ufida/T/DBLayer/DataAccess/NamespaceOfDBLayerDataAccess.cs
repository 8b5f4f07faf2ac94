// Stand-in for the platform namespace Ufida.T.DBLayer.DataAccess, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.DBLayer.DataAccess
{
    public static class NamespaceOfDBLayerDataAccess
    {
    }
}
