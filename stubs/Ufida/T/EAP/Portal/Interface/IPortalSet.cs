// Stand-in for the platform's portal settings service (Ufida.T.EAP.Portal.Interface.IPortalSet).
using System.Data;

namespace Ufida.T.EAP.Portal.Interface
{
    public interface IPortalSet
    {
        DataTable GetSystemIsShow();

        void UpdateAccInformation(int value);

        void SetMenuPurviewItem();

        bool CheckMenuVisibilityByCode(string code);

        bool InsertHistory(string code, string text, string url);

        DataSet GetHistoryTable();
    }
}
