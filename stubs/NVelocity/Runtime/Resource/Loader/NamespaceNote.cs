// Stand-in for the platform namespace NVelocity.Runtime.Resource.Loader, which 089 imports without taking a type from it: it holds no public type.
namespace NVelocity.Runtime.Resource.Loader
{
    internal static class NamespaceNote
    {
    }
}
