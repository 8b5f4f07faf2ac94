// Stand-in for the platform's sort directions (Ufida.T.EAP.ReportModel.TDirection).
namespace Ufida.T.EAP.ReportModel
{
    public enum TDirection
    {
        Asc, Desc
    }
}
