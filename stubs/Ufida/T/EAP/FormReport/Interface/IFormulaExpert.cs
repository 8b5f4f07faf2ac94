// Stand-in for the financial report module's formula expert service (Ufida.T.EAP.FormReport.Interface.IFormulaExpert), which 023 fetches and does not call.
namespace Ufida.T.EAP.FormReport.Interface
{
    public interface IFormulaExpert
    {
    }
}
