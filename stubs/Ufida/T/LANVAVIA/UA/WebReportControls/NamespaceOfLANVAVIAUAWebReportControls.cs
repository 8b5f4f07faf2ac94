// Stand-in for the platform namespace Ufida.T.LANVAVIA.UA.WebReportControls, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Ufida.T.LANVAVIA.UA.WebReportControls
{
    public static class NamespaceOfLANVAVIAUAWebReportControls
    {
    }
}
