// Stand-in for the platform namespace Ufida.T.Report.LANVAVIA.Adv.BLL, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.Report.LANVAVIA.Adv.BLL
{
    public static class NamespaceOfReportLANVAVIAAdvBLL
    {
    }
}
