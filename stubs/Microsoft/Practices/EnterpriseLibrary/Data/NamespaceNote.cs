// Stand-in for the platform namespace Microsoft.Practices.EnterpriseLibrary.Data, which 089 imports without taking a type from it: it holds no public type.
namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    internal static class NamespaceNote
    {
    }
}
