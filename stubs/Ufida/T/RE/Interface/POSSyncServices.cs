// Stand-in implementation of the POS sync service (IPOSSyncServices): the terminal keys are rows of re_poskey, the accounts those of
// eap_account, whose code is the account number. Only the calls below are stood in; the data sync, member and card calls of the retail module are not.
using System;
using Ufida.T.EAP.Dal;

namespace Ufida.T.RE.Interface
{
    public class POSSyncServices : IPOSSyncServices
    {
        /// <summary>"1" when the key is registered for this terminal, store and account, else "0".</summary>
        public string CheckKey(string key, string posNum, string idStore, int accNum)
        {
            return CountKeys(key, idStore, accNum, posNum) > 0 ? "1" : "0";
        }

        /// <summary>1 when the key is registered for the store and account, else 0.</summary>
        public int CheckKey(string key, string idStore, int accNum)
        {
            return CountKeys(key, idStore, accNum, null) > 0 ? 1 : 0;
        }

        private static int CountKeys(string key, string idStore, int accNum, string posNum)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@key", key ?? "");
            session.addParamenter("@idstore", idStore ?? "");
            session.addParamenter("@accnum", accNum);
            session.addParamenter("@posnum", (object)posNum ?? DBNull.Value);
            return Convert.ToInt32(session.findValue("select count(*) from re_poskey where poskey = @key and idstore = @idstore and accnum = @accnum"
                + " and (cast(@posnum as varchar) is null or posnum = @posnum)"));
        }

        /// <summary>The server answers the port the terminal asked on.</summary>
        public string Ping(string port)
        {
            return port;
        }

        /// <summary>Whether the account is on this server.</summary>
        public bool IsOnline(int accNum)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@accnum", accNum);
            return Convert.ToInt32(session.findValue("select count(*) from eap_account where ltrim(code, '0') = cast(@accnum as varchar)")) > 0;
        }

        public string SyncBaseData(string latestTS, string posNum, int accnum, string key, string idStore) { throw NotStoodIn(); }
        public string SyncBaseDataForOpen(string latestBaseTS, string latestOtherTS, string posNum, int accNum, string key, string idStore) { throw NotStoodIn(); }
        public string SyncBaseDataForRealTime(string latestBaseTS, string latestOtherTS, string posNum, int accNum, string key, string idStore) { throw NotStoodIn(); }
        public string SyncBaseDataForInit(string posNum, int accNum, string key) { throw NotStoodIn(); }
        public string SyncBusiData(byte[] busiData, int accNum, string posNum, string key, string idStore, string version) { throw NotStoodIn(); }
        public string UploadTemplate(byte[] templateData, int accNum, string posNum, string key, string idStore) { throw NotStoodIn(); }
        public string DownloadTemplate(int accNum, string posNum, string key, string idStore, string posMaxTS) { throw NotStoodIn(); }
        public string SyncOnHand(int accNum, string posNum, string key, string idStore, string idwarehouse) { throw NotStoodIn(); }
        public string QueryOnHand(string[] idInventory, string idWarehouse, int accnum, bool isQueryAround) { throw NotStoodIn(); }
        public string RegisterPOSNum(string key, int accNum, string idStore, string posNum) { throw NotStoodIn(); }
        public string ModifyPWD(string key, int accNum, string idStore, string posNum, string idUser, string oldPWD, string newPWD) { throw NotStoodIn(); }
        public string QueryRetailVoucher(int accNum, string posNum, string key, string idStore, string retailCode) { throw NotStoodIn(); }
        public string QueryAccountStoreInfoNew(int accNum, string posNum, string version, string userName, string pwd) { throw NotStoodIn(); }
        public byte[] QueryAccountStoreInfo(int accNum, string posNum, string version, string userName, string pwd) { throw NotStoodIn(); }
        public string RegAQDStore(string AQD, int accNum, string idStore, bool isDelExist) { throw NotStoodIn(); }
        public int SaveMemberIntegral(string key, string idStore, int accNum, string idMember, decimal integral, string createdate, string voucherCode, int type) { throw NotStoodIn(); }
        public string BeforeSave(string key, string idStore, int accNum, string idMember, decimal integral, string createdate, string voucherCode, int type,
            string[] idPromotions, decimal[] quantitys, string[] idInventorys, string idVoucher, string[] idStorageMembers, decimal[] storageAmounts, string[] storageType) { throw NotStoodIn(); }
        public decimal GetLimitedSaleQuantity(string key, string idStore, int accNum, string idMember, string IdSalesPromotion, string IdSalesPromotion_b) { throw NotStoodIn(); }
        public void afterTempTableHandle() { throw NotStoodIn(); }
        public string AfterSave(string key, string idStore, int accNum, string storagekey) { throw NotStoodIn(); }
        public string getMemberById(int accNum, string id) { throw NotStoodIn(); }
        public string[] getMembersByKey(int accNum, string key, string item, string filter) { throw NotStoodIn(); }
        public string getCardInfo(int accNum, string key) { throw NotStoodIn(); }
        public string[] getCardInfoFromEvery(int accNum, string key) { throw NotStoodIn(); }
        public string[] getCardInfoFromCode(int accNum, string key) { throw NotStoodIn(); }
        public string[] getCardInfoFromICCard(int accNum, string key) { throw NotStoodIn(); }
        public string getCodebyID(int accNum, string key) { throw NotStoodIn(); }
        public string ue_itemchanged(int accNum, string item, string value, string iddepartment) { throw NotStoodIn(); }

        private static NotSupportedException NotStoodIn()
        {
            return new NotSupportedException("The retail module's POS sync is not stood in here.");
        }
    }
}
