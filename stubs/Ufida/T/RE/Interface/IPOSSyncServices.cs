// Stand-in for the platform's retail POS sync service (Ufida.T.RE.Interface.IPOSSyncServices) behind 001's POSSyncService web service.
namespace Ufida.T.RE.Interface
{
    public interface IPOSSyncServices
    {
        string SyncBaseData(string latestTS, string posNum, int accnum, string key, string idStore);
        string SyncBaseDataForOpen(string latestBaseTS, string latestOtherTS, string posNum, int accNum, string key, string idStore);
        string SyncBaseDataForRealTime(string latestBaseTS, string latestOtherTS, string posNum, int accNum, string key, string idStore);
        string SyncBaseDataForInit(string posNum, int accNum, string key);
        string CheckKey(string key, string posNum, string idStore, int accNum);
        int CheckKey(string key, string idStore, int accNum);
        string Ping(string port);
        string SyncBusiData(byte[] busiData, int accNum, string posNum, string key, string idStore, string version);
        string UploadTemplate(byte[] templateData, int accNum, string posNum, string key, string idStore);
        string DownloadTemplate(int accNum, string posNum, string key, string idStore, string posMaxTS);
        string SyncOnHand(int accNum, string posNum, string key, string idStore, string idwarehouse);
        string QueryOnHand(string[] idInventory, string idWarehouse, int accnum, bool isQueryAround);
        string RegisterPOSNum(string key, int accNum, string idStore, string posNum);
        string ModifyPWD(string key, int accNum, string idStore, string posNum, string idUser, string oldPWD, string newPWD);
        string QueryRetailVoucher(int accNum, string posNum, string key, string idStore, string retailCode);
        string QueryAccountStoreInfoNew(int accNum, string posNum, string version, string userName, string pwd);
        byte[] QueryAccountStoreInfo(int accNum, string posNum, string version, string userName, string pwd);
        string RegAQDStore(string AQD, int accNum, string idStore, bool isDelExist);
        int SaveMemberIntegral(string key, string idStore, int accNum, string idMember, decimal integral, string createdate, string voucherCode, int type);
        string BeforeSave(string key, string idStore, int accNum, string idMember, decimal integral, string createdate, string voucherCode, int type,
            string[] idPromotions, decimal[] quantitys, string[] idInventorys, string idVoucher, string[] idStorageMembers, decimal[] storageAmounts, string[] storageType);
        decimal GetLimitedSaleQuantity(string key, string idStore, int accNum, string idMember, string IdSalesPromotion, string IdSalesPromotion_b);
        void afterTempTableHandle();
        string AfterSave(string key, string idStore, int accNum, string storagekey);
        string getMemberById(int accNum, string id);
        bool IsOnline(int accNum);
        string[] getMembersByKey(int accNum, string key, string item, string filter);
        string getCardInfo(int accNum, string key);
        string[] getCardInfoFromEvery(int accNum, string key);
        string[] getCardInfoFromCode(int accNum, string key);
        string[] getCardInfoFromICCard(int accNum, string key);
        string getCodebyID(int accNum, string key);
        string ue_itemchanged(int accNum, string item, string value, string iddepartment);
    }
}
