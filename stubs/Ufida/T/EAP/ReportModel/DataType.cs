// Stand-in for the platform's report column data kinds (DataType).
namespace Ufida.T.EAP.ReportModel
{
    public enum DataType
    {
        Str = 0, Num = 1, Date = 2
    }
}
