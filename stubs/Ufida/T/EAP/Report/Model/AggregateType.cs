// Stand-in for the platform's report aggregate kind (Ufida.T.EAP.Report.Model.AggregateType).
namespace Ufida.T.EAP.Report.Model
{
    public enum AggregateType
    {
        None,
        Sum,
        CountRows
    }
}
