// Stand-in for the platform's approval-workflow scheme service interface (Ufida.T.EAP.WF.Interface.IWFSolutionService).
namespace Ufida.T.EAP.WF.Interface
{
    public interface IWFSolutionService
    {
        string GetWFSolutionXMLByBizCode(string bizCode);

        void SaveWFSolution(string bizCode, string xml);
    }
}
