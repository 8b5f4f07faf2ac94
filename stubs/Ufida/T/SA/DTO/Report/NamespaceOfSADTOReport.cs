// Stand-in for the platform namespace Ufida.T.SA.DTO.Report, which 093/094 import without taking a type from it here: this class only lets the import resolve.
namespace Ufida.T.SA.DTO.Report
{
    public static class NamespaceOfSADTOReport
    {
    }
}
