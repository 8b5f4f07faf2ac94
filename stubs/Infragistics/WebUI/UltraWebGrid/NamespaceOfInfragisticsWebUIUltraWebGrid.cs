// Stand-in for the platform namespace Infragistics.WebUI.UltraWebGrid, which the parts import without taking a type from it: this class only lets the import resolve.
namespace Infragistics.WebUI.UltraWebGrid
{
    public static class NamespaceOfInfragisticsWebUIUltraWebGrid
    {
    }
}
