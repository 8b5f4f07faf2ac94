// Stand-in for the platform namespace ModelNavigaFramewk, which 089 imports without taking a type from it: it holds no public type.
namespace ModelNavigaFramewk
{
    internal static class NamespaceNote
    {
    }
}
