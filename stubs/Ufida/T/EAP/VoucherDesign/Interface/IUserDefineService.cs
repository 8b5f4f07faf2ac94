// Stand-in for the platform's user-defined field service (Ufida.T.EAP.VoucherDesign.Interface.IUserDefineService).
using System.Collections.Generic;
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.EAP.VoucherDesign.Interface
{
    public interface IUserDefineService
    {
        IList<UserDefineItemInfo> GetUsedPubUserDefineItems(string voucherNames);
        IList<UserDefineItemInfo> GetUsedPriUserDefineItems(string voucherName);
        IList<UserDefineItemInfo> GetUsedPriUserDefineItems_VoucherDetail(string voucherName, string detailName);
        IList<UserDefineItemInfo> GetPubUserDefineItems(int type);
        IList<UserDefineItemInfo> GetUserDefineItems(VoucherInfo voucher, string dtoName);
        void SaveUserDefineItems(VoucherInfo voucher, string dtoName, IList<UserDefineItemInfo> items);
        void SaveUserDefineItems(VoucherInfo voucher, string dtoName, IList<UserDefineItemInfo> items, bool paired);
        void ClearCurSession();
        bool IsDateTime(string idDto, string fieldName);
    }
}
