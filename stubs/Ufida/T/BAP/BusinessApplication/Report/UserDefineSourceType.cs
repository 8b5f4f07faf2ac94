// Stand-in for the platform's kinds of user-defined-field source (Ufida.T.BAP.BusinessApplication.Report.UserDefineSourceType):
// a voucher's head is its main-and-detail kind (6 private and 6 public items), its body the main-object kind (4 and 4).
namespace Ufida.T.BAP.BusinessApplication.Report
{
    public enum UserDefineSourceType
    {
        MainAndDetail, Head = MainAndDetail, MainObject, Body = MainObject, Archive, Inventory, Balance
    }
}
