// Stand-in for the platform's kinds of user-defined-field source (Ufida.T.BAP.BusinessApplication.Report.UserDefineSourceType).
namespace Ufida.T.BAP.BusinessApplication.Report
{
    public enum UserDefineSourceType
    {
        Head, Body, Archive, Inventory, MainAndDetail, MainObject, Balance
    }
}
