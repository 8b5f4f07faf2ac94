// Stand-in for the platform namespace Ufida.T.LANVAVIA.TraceBack, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.LANVAVIA.TraceBack
{
    public static class NamespaceOfLANVAVIATraceBack
    {
    }
}
