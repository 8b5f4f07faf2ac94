// Stand-in for the platform's column summing kinds (FieldComputeType).
namespace Ufida.T.EAP.ReportModel
{
    public enum FieldComputeType
    {
        NotSetted = 0, Sum = 1
    }
}
