// Stand-in for the namespace NVelocity.Runtime (NVelocity template engine, not served on NuGet), which 089 imports without taking a type from it.
namespace NVelocity.Runtime
{
    internal static class NamespaceNote
    {
    }
}
