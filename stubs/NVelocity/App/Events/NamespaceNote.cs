// Stand-in for the platform namespace NVelocity.App.Events, which 089 imports without taking a type from it: it holds no public type.
namespace NVelocity.App.Events
{
    internal static class NamespaceNote
    {
    }
}
