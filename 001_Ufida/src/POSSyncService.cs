/*
 * Serves point-of-sale clients over ASMX web methods. Almost every method resolves an
 * IPOSSyncServices implementation from ServiceFactory on each call, forwards its arguments
 * unchanged and returns that result as is, so the logic for sync, keys, members and cards sits
 * behind that interface. Only two methods do their own work, and both read the site's
 * components/POS/Patch folder. CheckUpdate compares the first line of version.ini there with the
 * caller's version through CompareVersion. DownloadUpdateFile packs the folder's files into an
 * in-memory zip through ZipFiles. The codes CheckUpdate returns let a client decide whether to
 * call DownloadUpdateFile.
 */
using System;
using System.Web;
using System.Web.Services;
using Ufida.T.RE.DTO;
using Ufida.T.RE.Interface;
using Ufida.T.EAP.Aop;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;

/// <summary>
/// Generated SOAP proxies bind to this namespace URI and these method signatures, so changing
/// either breaks clients that already exist.
/// </summary>
[WebService(Namespace = "http://www.possync.example/")]
[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
public class POSSyncService : System.Web.Services.WebService
{
    string multiReqKey = "webservice";
    public POSSyncService()
    {

    }
    /// <summary>
    /// The service is looked up on every request rather than kept in a field; if the factory
    /// returns something other than IPOSSyncServices, the as-cast gives null and the forwarded call
    /// throws, which ASMX reports to the client as a SOAP fault.
    /// </summary>
    [WebMethod]
    public string SyncBaseData(string latestTS, string posNum, int accnum, string key, string idStore)
    {
        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.SyncBaseData(latestTS, posNum, accnum, key, idStore);
       
    }

    /// <summary>
    /// SyncBaseDataForOpen and SyncBaseDataForRealTime take the same six arguments in the same
    /// order and differ only in the service method they reach, so keep their argument lists matched
    /// when editing either.
    /// </summary>
    [WebMethod]
    public string SyncBaseDataForOpen(string latestBaseTS, string latestOtherTS, string posNum, int accNum, string key, string idStore)
    {
        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.SyncBaseDataForOpen(latestBaseTS,latestOtherTS, posNum, accNum, key, idStore);
    }

    [WebMethod]
    public string SyncBaseDataForRealTime(string latestBaseTS, string latestOtherTS, string posNum, int accNum, string key, string idStore)
    {
        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.SyncBaseDataForRealTime(latestBaseTS, latestOtherTS, posNum, accNum, key, idStore);
    }

    /// <summary>
    /// Unlike the other sync calls, this one passes no timestamp and no store id.
    /// </summary>
    [WebMethod]
    public string SyncBaseDataForInit(string posNum, int accNum, string key)
    {
        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.SyncBaseDataForInit(posNum, accNum, key);
    }

    /// <summary>
    /// This reaches the four-argument CheckKey overload, which returns a string; CheckKeyStatus
    /// below reaches a three-argument overload that returns an int.
    /// </summary>
    [WebMethod]
    public string CheckKey(string key, string posNum,string idStore, int accNum)
    {
        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.CheckKey(key, posNum, idStore, accNum);
       
    }
    [WebMethod]
    public string Ping(string port)
    {
        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.Ping(port);

    }

    /// <summary>
    /// ASMX carries byte[] parameters as base64 in the SOAP body; busiData and version are handed
    /// on without being inspected here.
    /// </summary>
    [WebMethod]
    public string SyncBusiData(byte[] busiData, int accNum, string posNum, string key, string idStore, string version)
    {
        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.SyncBusiData(busiData, accNum, posNum, key, idStore, version);
        
    }
    /// <summary>
    /// 无业务数据单据
    /// </summary>
    [WebMethod]
    public string UploadTemplate(byte[] templateData, int accNum, string posNum, string key, string idStore)
    {
        // templateData is forwarded as received, with no size or content check in this method.
        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.UploadTemplate(templateData, accNum, posNum, key, idStore);
        
    }

    /// <summary>
    /// The argument order here starts with accNum, unlike the sync methods above that take posNum
    /// first, so callers must match each signature exactly.
    /// </summary>
    [WebMethod]
    public string DownloadTemplate(int accNum,string posNum,string key,string idStore, string posMaxTS)
    {
        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.DownloadTemplate(accNum,posNum,key,idStore, posMaxTS);
    
    }

    [WebMethod]
    public string SyncOnHand(int accNum, string posNum, string key, string idStore, string idwarehouse)
    {
        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.SyncOnHand(accNum,posNum,key,idStore, idwarehouse);
     
    }
    /// <summary>
    /// QueryOnHand is one of the few methods that take no key or posNum; only the inventory ids,
    /// warehouse, account number and flag are forwarded.
    /// </summary>
    [WebMethod]
    public string QueryOnHand(string[] idInventory, string idWarehouse, int accnum, bool isQueryAround)
    {
        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.QueryOnHand(idInventory, idWarehouse, accnum, isQueryAround);
      
    }
    [WebMethod]
    public string RegisterPOSNum(string key, int accNum, string idStore, string posNum)
    {
        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.RegisterPOSNum(key, accNum,idStore, posNum);
      
    }
    /// <summary>
    ///修改数据库中的口令
    /// </summary>
    [WebMethod]
    public string ModifyPWD(string key, int accNum, string idStore, string posNum, string idUser, string oldPWD, string newPWD)
    {
        // This method checks nothing itself; oldPWD and newPWD reach ModifyPWD exactly as the
        // client sent them.
        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.ModifyPWD(key, accNum, idStore, posNum,idUser,oldPWD,newPWD);
    }

    [WebMethod]
    public string QueryRetailVoucher(int accNum, string posNum, string key, string idStore, string retailCode)
    {

        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.QueryRetailVoucher(accNum, posNum, key, idStore, retailCode);
    
    }

    /// <summary>
    /// Takes the same arguments as QueryAccountStoreInfo below, but returns a string where that
    /// method returns a byte array.
    /// </summary>
    [WebMethod]
    public string QueryAccountStoreInfoNew(int accNum, string posNum, string version, string userName,string  pwd)
    {

        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.QueryAccountStoreInfoNew(accNum, posNum, version, userName, pwd);

    }
    

    //返回账套帐户存品牌和门店
    [WebMethod]
    public byte[] QueryAccountStoreInfo(int accNum, string posNum, string version, string userName, string pwd)
    {
        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.QueryAccountStoreInfo(accNum, posNum, version, userName, pwd);
    }

    //注册门店授权字符串
    [WebMethod]
    public string RegAQDStore(string AQD, int accNum, string idStore,bool isDelExist)
    {
        // isDelExist is forwarded untouched; this method gives it no meaning of its own.
        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.RegAQDStore(AQD, accNum,idStore, isDelExist);
    }


    //检查更新
    [WebMethod]
    public int CheckUpdate(string POSVersion)
    {
        // The result codes are 1 when the patch version is newer than the client's, 0 when it is
        // not, and -1 when no version can be read or any step fails.
        int result = 0;
        // MapPath needs HttpContext.Current, so this works only while a web request is being
        // handled; the path is resolved under the application root.
        string filePath = HttpContext.Current.Server.MapPath("~/components/POS/Patch/");
        string updateVersion = string.Empty;

        try
        {
            // Only the first line of version.ini is read, decoded as GB2312.
            using (StreamReader sr = new StreamReader(filePath + "//version.ini", System.Text.Encoding.GetEncoding("GB2312")))
            {
                updateVersion = sr.ReadLine();
            }

            // ReadLine returns null for an empty file, so an empty file and an empty first line
            // both give -1.
            if (string.IsNullOrEmpty(updateVersion))
            {
                result = -1;
            }
            else
            {
                // For example, patch "2.1.10" against client "2.1.9" gives 1, and "3.0" against
                // "3" gives 0; a null POSVersion throws inside the try and ends as -1.
                result = CompareVersion(updateVersion.Trim(), POSVersion.Trim()) > 0 ? 1 : 0;
            }
        }
        catch (Exception)
        {
            // A missing patch folder or version.ini lands here as well, so the client cannot tell
            // it apart from an empty version line.
            result = -1;
        }
        return result;
    }


    //下载更新文件
    [WebMethod]
    public byte[] DownloadUpdateFile(string POSVersion, string fileDateTimes)
    {
        // Directory.GetFiles lists only the top level of the folder, so subfolders are left out
        // and version.ini itself is included; a missing folder throws here outside any try and
        // reaches the client as a SOAP fault.
        List<string> filesPath = new List<string>();
        string path = HttpContext.Current.Server.MapPath("~/components/POS/Patch/");
        string[] files = Directory.GetFiles(path);
        
        foreach (string file in files)
        {
            filesPath.Add(file);
        }

        // An empty folder gives an empty array, the same result ZipFiles returns when it fails.
        return ZipFiles(filesPath);
    }

    /// <summary>
    /// Reaches the three-argument CheckKey overload, whose result is an int rather than the string
    /// that the CheckKey web method returns.
    /// </summary>
    [WebMethod]
    public  int CheckKeyStatus(string key, string idStore, int accNum)
    {
        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.CheckKey(key, idStore, accNum);


    }
    /// <summary>
    /// createdate travels as a string, and its format is whatever the service expects; integral
    /// keeps full decimal precision through SOAP.
    /// </summary>
    [WebMethod]
    public int SaveMemberIntegral(string key, string idStore, int accNum, string idMember,
        decimal integral, string createdate, string voucherCode, int type)
    {


        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.SaveMemberIntegral(key, idStore, accNum, idMember, integral, createdate, voucherCode, type);
    }

    /// <summary>
    /// The arrays are forwarded as given, with no check here that their lengths agree.
    /// </summary>
    [WebMethod]
    public string BeforeSave(string key, string idStore, int accNum, string idMember, decimal integral, string createdate, 
        string voucherCode,int type,string[]idPromotions,decimal[]quantitys,string[]idInventorys, 
        string idVoucher, string[] idStorageMembers, decimal[] storageAmounts, string[] storageType)
    {


        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.BeforeSave(key,idStore,accNum,idMember,integral,createdate,voucherCode,type,idPromotions,quantitys,idInventorys, idVoucher, idStorageMembers, storageAmounts, storageType);
    }

    /// <summary>
    /// Returns the service's decimal unchanged, so the quantity rules live entirely behind
    /// IPOSSyncServices.
    /// </summary>
    [WebMethod]
    public decimal GetLimitedSaleQuantity(string key, string idStore, int accNum, string idMember, 
        string IdSalesPromotion, string IdSalesPromotion_b)
    {


        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return retailService.GetLimitedSaleQuantity(key, idStore, accNum, idMember, IdSalesPromotion, IdSalesPromotion_b);
    }

    [WebMethod]
    public int SaveMemberStorage(string key, string idStore, int accNum, string[] idMembers, decimal[] storageAmounts, string createdate, string voucherCode, int type)
    {


        IPOSSyncServices retailService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return 1;
    }

    /// <summary>
    /// Takes no arguments and returns nothing, so a SOAP caller learns only whether the call
    /// succeeded or faulted.
    /// </summary>
    [WebMethod]
    public void afterTempTableHandle()
    {
        IPOSSyncServices posService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        posService.afterTempTableHandle();
    }

    /// <summary>
    /// storagekey is passed on untouched together with the usual key, store and account arguments.
    /// </summary>
    [WebMethod]
    public string AfterSave(string key, string idStore, int accNum, string storagekey)
    {
        IPOSSyncServices posService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return posService.AfterSave(key, idStore, accNum, storagekey);

    }
    [WebMethod]
    public string getMemberById(int accNum,string id)
    {
        IPOSSyncServices posService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return posService.getMemberById(accNum, id);
    }
    [WebMethod]
    public bool IsOnline(int accNum)
    {
        IPOSSyncServices posService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return posService.IsOnline(accNum);
    }
    [WebMethod]
    public string[] getMembersByKey(int accNum,string key,string item,string filter)
    {
        IPOSSyncServices posService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return posService.getMembersByKey(accNum, key, item, filter);
    }
    /// <summary>
    /// getCardInfo returns one string, while the FromEvery, FromCode and FromICCard variants below
    /// return string arrays; all of them take only accNum and key.
    /// </summary>
    [WebMethod]
    public string getCardInfo(int accNum, string key)
    {
        IPOSSyncServices posService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return posService.getCardInfo(accNum, key);
    }
    [WebMethod]
    public string[] getCardInfoFromEvery(int accNum, string key)
    {
        IPOSSyncServices posService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return posService.getCardInfoFromEvery(accNum, key);
    }
    [WebMethod]
    public string[] getCardInfoFromCode(int accNum, string key)
    {
        IPOSSyncServices posService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return posService.getCardInfoFromCode(accNum, key);
    }
    [WebMethod]
    public string[] getCardInfoFromICCard(int accNum, string key)
    {
        IPOSSyncServices posService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return posService.getCardInfoFromICCard(accNum, key);
    }
    [WebMethod]
    public string getCodebyID(int accNum, string key)
    {
        IPOSSyncServices posService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return posService.getCodebyID(accNum, key);
    }
    /// <summary>
    /// item, value and iddepartment are forwarded as strings; this method never interprets them.
    /// </summary>
    [WebMethod]
    public string ue_itemchanged(int accNum, string item,string value,string iddepartment)
    {
        IPOSSyncServices posService = ServiceFactory.getService(typeof(IPOSSyncServices)) as IPOSSyncServices;
        return posService.ue_itemchanged(accNum, item, value, iddepartment);
     
    }
    #region 辅助方法
    /// <summary>
    /// Compares dot-separated versions one segment at a time and treats missing segments as "0". It
    /// returns the first non-zero comparison, so "1.10" against "1.9" is positive because 10 &gt;
    /// 9, and "2" against "2.0.0" is 0.
    /// </summary>
    private static int CompareVersion(string a, string b)
    {
        string[] pa = a.Split('.');
        string[] pb = b.Split('.');
        for (int i = 0; i < Math.Max(pa.Length, pb.Length); i++)
        {
            string sa = i < pa.Length ? pa[i].Trim() : "0";
            string sb = i < pb.Length ? pb[i].Trim() : "0";
            long na, nb;
            // Segments are compared as numbers only when both parse as long; otherwise they fall
            // back to a culture-aware string comparison, so "1.b" against "1.a" is positive.
            int c = (long.TryParse(sa, out na) && long.TryParse(sb, out nb)) ? na.CompareTo(nb) : string.Compare(sa, sb);
            if (c != 0) return c;
        }
        return 0;
    }

    /// <summary>
    /// Builds the whole zip in memory and returns its bytes, with an empty array both for an empty
    /// list and for any failure.
    /// </summary>
    private byte[] ZipFiles(List<string> zipFilePaths)
    {
        if (zipFilePaths.Count == 0)
            return new byte[0];

        try
        {
            using (MemoryStream strmZipMem = new MemoryStream())
            {
                using (ZipOutputStream strmZIP = new ZipOutputStream(strmZipMem))
                {
                    // With Zip64 off, the archive stays in the classic format that readers without
                    // Zip64 support can open.
                    strmZIP.UseZip64 = UseZip64.Off;
                    // Level 9 is the strongest deflate setting, which costs CPU time on every
                    // download request.
                    strmZIP.SetLevel(9);

                    byte[] data = new byte[4096];

                    foreach (string fileName in zipFilePaths)
                    {
                        string entryName = System.IO.Path.GetFileName(fileName);
                        // Each entry is named by file name alone, so archive paths are flat, and
                        // it keeps the file's last-write time.
                        ZipEntry entry = new ZipEntry(entryName);
                        entry.DateTime = System.IO.File.GetLastWriteTime(fileName); ;
                        strmZIP.PutNextEntry(entry);
                        using (FileStream fs = System.IO.File.OpenRead(fileName))
                        {
                            int len = 0;
                            // The loop ends when Read returns 0; that last pass writes zero bytes,
                            // which adds nothing to the entry.
                            do
                            {

                                len = fs.Read(data, 0, data.Length);
                                strmZIP.Write(data, 0, len);
                            }
                            while (len > 0);
                        }
                    }
                    // Finish writes the zip's central directory; without it the bytes would not
                    // form a readable archive, and ToArray on a MemoryStream still returns its
                    // contents after the stream is closed.
                    strmZIP.Finish();
                    strmZIP.Close();
                }

                return strmZipMem.ToArray();
            }
        }
        catch (Exception)
        {
            // Any I/O or zip error becomes an empty array, so the client sees the same result as
            // when the folder has no files.
            return new byte[0];
        }
    }
    #endregion

}
