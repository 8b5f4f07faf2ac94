// Stand-in implementation of the POS sync service (IPOSSyncServices) on the retail tables: the terminal keys are rows of re_poskey,
// the accounts those of eap_account (code = account number). What a terminal is sent is JSON: a row an object of its columns, a
// set of rows an array, the base data an object of such arrays by table with the server's time stamp ("TS": ticks) that the next
// sync sends back; business data and templates come in as UTF-8 JSON of the same form. A call with a key not registered for the
// store and account is refused.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.RE.Interface
{
    public class POSSyncServices : IPOSSyncServices
    {
        /// <summary>The archives a terminal keeps (all rows), and the members (those changed since the time stamp given).</summary>
        private static readonly string[] BaseTables = { "aa_inventory", "aa_invbarcode", "aa_dr_membertype", "aa_dr_store", "aa_settlestyle", "aa_warehouse" };

        /// <summary>The business documents a terminal uploads.</summary>
        private static readonly string[] BusinessTables = { "re_retail", "re_retail_b" };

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
            session.addParamenter("@idstore", (object)idStore ?? DBNull.Value);
            session.addParamenter("@accnum", accNum);
            session.addParamenter("@posnum", (object)posNum ?? DBNull.Value);
            return Convert.ToInt32(session.findValue("select count(*) from re_poskey where poskey = @key and (cast(@idstore as varchar) is null or idstore = @idstore)"
                + " and accnum = @accnum and (cast(@posnum as varchar) is null or posnum = @posnum)"));
        }

        private static void Registered(string key, string idStore, int accNum, string posNum)
        {
            if (CountKeys(key, idStore, accNum, posNum) == 0)
                throw new BusinessException("The POS key is not registered for this store and account");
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

        public string SyncBaseData(string latestTS, string posNum, int accnum, string key, string idStore)
        {
            Registered(key, idStore, accnum, posNum);
            return BaseData(latestTS);
        }

        public string SyncBaseDataForOpen(string latestBaseTS, string latestOtherTS, string posNum, int accNum, string key, string idStore)
        {
            Registered(key, idStore, accNum, posNum);
            return BaseData(latestOtherTS);
        }

        public string SyncBaseDataForRealTime(string latestBaseTS, string latestOtherTS, string posNum, int accNum, string key, string idStore)
        {
            return SyncBaseDataForOpen(latestBaseTS, latestOtherTS, posNum, accNum, key, idStore);
        }

        public string SyncBaseDataForInit(string posNum, int accNum, string key)
        {
            Registered(key, null, accNum, posNum);
            return BaseData(null);
        }

        /// <summary>The archives, the members changed since the time stamp (all without one) and the time stamp of now.</summary>
        private static string BaseData(string since)
        {
            var data = new JObject { { "TS", DateTime.Now.Ticks.ToString() } };
            foreach (string table in BaseTables)
                data[table] = JArray.FromObject(Rows("select * from " + table));
            data["aa_member"] = JArray.FromObject(Rows("select * from aa_member where cast(@ts as varchar) is null or coalesce(ts, '') > @ts", "ts", (object)since ?? DBNull.Value));
            return data.ToString(Formatting.None);
        }

        /// <summary>Stores the documents of the business data (JSON: table -> rows), each replacing a row of the same id; the number stored.</summary>
        public string SyncBusiData(byte[] busiData, int accNum, string posNum, string key, string idStore, string version)
        {
            Registered(key, idStore, accNum, posNum);
            int stored = 0;
            DBSession session = DBSessionFactory.getDBSession();
            session.beginTransaction();
            try
            {
                foreach (JProperty table in JObject.Parse(Encoding.UTF8.GetString(busiData)).Properties())
                {
                    if (!BusinessTables.Contains(table.Name.ToLowerInvariant()))
                        throw new BusinessException("The POS does not upload " + table.Name);
                    string[] columns = session.findDataTable("select * from " + table.Name.ToLowerInvariant() + " where 1=0").Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
                    foreach (JObject row in table.Value.Children<JObject>())
                    {
                        string[] names = row.Properties().Select(p => p.Name.ToLowerInvariant()).Where(columns.Contains).ToArray();
                        session.addParamenter("id", (string)row.GetValue("id", StringComparison.OrdinalIgnoreCase));
                        session.executeNonQuery("delete from " + table.Name.ToLowerInvariant() + " where id = @id");
                        for (int i = 0; i < names.Length; i++)
                            session.addParamenter("v" + i, ((JValue)row.GetValue(names[i], StringComparison.OrdinalIgnoreCase)).Value ?? DBNull.Value);
                        session.executeNonQuery("insert into " + table.Name.ToLowerInvariant() + " (" + string.Join(",", names.Select(n => "\"" + n + "\""))
                            + ") values (" + string.Join(",", names.Select((n, i) => "@v" + i)) + ")");
                        stored++;
                    }
                }
                session.commit();
            }
            catch
            {
                session.rollback();
                throw;
            }
            return stored.ToString();
        }

        /// <summary>Keeps the terminal's documents without business data (its templates) for the other terminals of the store.</summary>
        public string UploadTemplate(byte[] templateData, int accNum, string posNum, string key, string idStore)
        {
            Registered(key, idStore, accNum, posNum);
            Execute("insert into re_postemplate (id, accnum, idstore, posnum, data, ts) values (@id, @accnum, @idstore, @posnum, @data, @ts)",
                "id", Guid.NewGuid().ToString(), "accnum", accNum, "idstore", idStore, "posnum", posNum, "data", Encoding.UTF8.GetString(templateData), "ts", DateTime.Now.Ticks.ToString());
            return "1";
        }

        /// <summary>The templates of the store newer than the terminal's latest.</summary>
        public string DownloadTemplate(int accNum, string posNum, string key, string idStore, string posMaxTS)
        {
            Registered(key, idStore, accNum, posNum);
            return JsonConvert.SerializeObject(Rows("select posnum, ts, data from re_postemplate where accnum = @accnum and idstore = @idstore and ts > @ts order by ts",
                "accnum", accNum, "idstore", idStore, "ts", posMaxTS ?? ""));
        }

        /// <summary>The quantities on hand in the store's warehouse.</summary>
        public string SyncOnHand(int accNum, string posNum, string key, string idStore, string idwarehouse)
        {
            Registered(key, idStore, accNum, posNum);
            return JsonConvert.SerializeObject(Rows("select idinventory, idwarehouse, basequantity from st_currentstock where idwarehouse = @warehouse", "warehouse", idwarehouse));
        }

        /// <summary>The quantities on hand of the inventories in the warehouse, or in every warehouse when asked around.</summary>
        public string QueryOnHand(string[] idInventory, string idWarehouse, int accnum, bool isQueryAround)
        {
            var values = new List<object> { "warehouse", idWarehouse, "around", isQueryAround ? 1 : 0 };
            for (int i = 0; i < idInventory.Length; i++)
                values.AddRange(new object[] { "inv" + i, idInventory[i] });
            return JsonConvert.SerializeObject(Rows("select idinventory, idwarehouse, basequantity from st_currentstock where (@around = 1 or idwarehouse = @warehouse)"
                + " and idinventory in (" + (idInventory.Length == 0 ? "null" : string.Join(",", idInventory.Select((v, i) => "@inv" + i))) + ") order by idinventory, idwarehouse",
                values.ToArray()));
        }

        /// <summary>Binds the terminal number to the store's key: "1" when the key is now this terminal's, "0" when another terminal has it.</summary>
        public string RegisterPOSNum(string key, int accNum, string idStore, string posNum)
        {
            Registered(key, idStore, accNum, null);
            Execute("update re_poskey set posnum = @posnum where poskey = @key and idstore = @idstore and accnum = @accnum and coalesce(posnum, '') = ''",
                "posnum", posNum, "key", key, "idstore", idStore, "accnum", accNum);
            return CheckKey(key, posNum, idStore, accNum);
        }

        /// <summary>Changes the user's password (kept as its MD5) when the old one matches: "1", else "0".</summary>
        public string ModifyPWD(string key, int accNum, string idStore, string posNum, string idUser, string oldPWD, string newPWD)
        {
            Registered(key, idStore, accNum, posNum);
            return Execute("update eap_user set password = md5(@new) where lower(id) = lower(@user) and password = md5(@old)", "new", newPWD ?? "", "user", idUser, "old", oldPWD ?? "") > 0 ? "1" : "0";
        }

        /// <summary>The retail document of that code with its lines ("lines").</summary>
        public string QueryRetailVoucher(int accNum, string posNum, string key, string idStore, string retailCode)
        {
            Registered(key, idStore, accNum, posNum);
            var vouchers = Rows("select * from re_retail where code = @code", "code", retailCode);
            foreach (Dictionary<string, object> voucher in vouchers)
                voucher["lines"] = Rows("select * from re_retail_b where idretaildto = @id", "id", voucher["id"]);
            return JsonConvert.SerializeObject(vouchers);
        }

        /// <summary>For a user whose name and password match: the account and its stores; "" otherwise.</summary>
        public string QueryAccountStoreInfoNew(int accNum, string posNum, string version, string userName, string pwd)
        {
            if (Rows("select id from eap_user where name = @name and password = md5(@pwd) and coalesce(isstop, 0) = 0", "name", userName, "pwd", pwd ?? "").Count == 0)
                return "";
            return JsonConvert.SerializeObject(new
            {
                account = Rows("select code, name from eap_account where ltrim(code, '0') = cast(@accnum as varchar)", "accnum", accNum).FirstOrDefault(),
                stores = Rows("select id, code, name from aa_dr_store where coalesce(disabled, 0) = 0 order by code")
            });
        }

        public byte[] QueryAccountStoreInfo(int accNum, string posNum, string version, string userName, string pwd)
        {
            return Encoding.UTF8.GetBytes(QueryAccountStoreInfoNew(accNum, posNum, version, userName, pwd));
        }

        /// <summary>Registers the authorisation string as a key of the store (the store's other keys go first when asked).</summary>
        public string RegAQDStore(string AQD, int accNum, string idStore, bool isDelExist)
        {
            if (isDelExist)
                Execute("delete from re_poskey where idstore = @idstore and accnum = @accnum", "idstore", idStore, "accnum", accNum);
            Execute("insert into re_poskey (poskey, accnum, idstore) select @key, @accnum, @idstore where not exists"
                + " (select 1 from re_poskey where poskey = @key and accnum = @accnum and idstore = @idstore)", "key", AQD, "accnum", accNum, "idstore", idStore);
            return "1";
        }

        /// <summary>Adds the points (less when negative) to the member's balance and records them with the document.</summary>
        public int SaveMemberIntegral(string key, string idStore, int accNum, string idMember, decimal integral, string createdate, string voucherCode, int type)
        {
            Registered(key, idStore, accNum, null);
            Member(idMember);
            Execute("insert into re_memberintegral (id, idmember, integral, createdate, vouchercode, type, idstore) values (@id, @member, @integral, @date, @code, @type, @store);"
                + " update aa_member set balanceintegral = coalesce(balanceintegral, 0) + @integral, totalintegral = coalesce(totalintegral, 0) + greatest(@integral, 0) where id = @member",
                "id", Guid.NewGuid().ToString(), "member", idMember, "integral", integral, "date", createdate, "code", voucherCode, "type", type, "store", idStore);
            return 1;
        }

        /// <summary>Checks a sale before the terminal saves it (the member's card is enabled, the promotions' limits hold, each stored-value
        /// member has the amount) and keeps what it takes under a new key, which AfterSave applies.</summary>
        public string BeforeSave(string key, string idStore, int accNum, string idMember, decimal integral, string createdate, string voucherCode, int type,
            string[] idPromotions, decimal[] quantitys, string[] idInventorys, string idVoucher, string[] idStorageMembers, decimal[] storageAmounts, string[] storageType)
        {
            Registered(key, idStore, accNum, null);
            if (!string.IsNullOrEmpty(idMember) && !"C6CBFF38-386C-475C-ACAB-B60764F550DB".Equals(Member(idMember)["memberstate"] as string, StringComparison.OrdinalIgnoreCase))
                throw new BusinessException("The member's card is not enabled");
            for (int i = 0; idPromotions != null && i < idPromotions.Length; i++)
                if (!string.IsNullOrEmpty(idMember) && quantitys[i] > GetLimitedSaleQuantity(key, idStore, accNum, idMember, null, idPromotions[i]))
                    throw new BusinessException("The quantity is over the promotion's limit for the member");
            string storageKey = Guid.NewGuid().ToString();
            for (int i = 0; idStorageMembers != null && i < idStorageMembers.Length; i++)
            {
                decimal balance;
                decimal.TryParse(Member(idStorageMembers[i])["balancestorage"] as string, out balance);
                if (balance < storageAmounts[i])
                    throw new BusinessException("The member's stored value is less than " + storageAmounts[i]);
                Pending(storageKey, idStorageMembers[i], null, storageAmounts[i], idVoucher);
            }
            for (int i = 0; idPromotions != null && i < idPromotions.Length; i++)
                Pending(storageKey, idMember, idPromotions[i], quantitys[i], idVoucher);
            return storageKey;
        }

        private static void Pending(string storageKey, string idMember, string idPromotion, decimal amount, string idVoucher)
        {
            Execute("insert into re_possave (id, storagekey, idmember, idpromotion, amount, idvoucher, created, done) values (@id, @key, @member, @promotion, @amount, @voucher, now(), 0)",
                "id", Guid.NewGuid().ToString(), "key", storageKey, "member", idMember, "promotion", idPromotion, "amount", amount, "voucher", idVoucher);
        }

        /// <summary>How many more the member may buy under the limited promotion line (its limit less what the member bought).</summary>
        public decimal GetLimitedSaleQuantity(string key, string idStore, int accNum, string idMember, string IdSalesPromotion, string IdSalesPromotion_b)
        {
            Registered(key, idStore, accNum, null);
            var limit = Rows("select limitquantity from re_promotionlimit where idsalespromotion_b = @line", "line", IdSalesPromotion_b).FirstOrDefault();
            if (limit == null)
                return decimal.MaxValue;
            var bought = Rows("select coalesce(sum(amount), 0) as bought from re_possave where idmember = @member and idpromotion = @line and done = 1", "member", idMember, "line", IdSalesPromotion_b);
            return Convert.ToDecimal(limit["limitquantity"]) - Convert.ToDecimal(bought[0]["bought"]);
        }

        /// <summary>Drops what sales checked before a day ago took and never saved.</summary>
        public void afterTempTableHandle()
        {
            Execute("delete from re_possave where done = 0 and created < now() - interval '1 day'");
        }

        /// <summary>Applies what the sale's check took: the stored values are paid, the promotions' quantities count.</summary>
        public string AfterSave(string key, string idStore, int accNum, string storagekey)
        {
            Registered(key, idStore, accNum, null);
            Execute("update aa_member m set balancestorage = dr_fn_storageencrypt(cast(cast(coalesce(nullif(dr_fn_storageencrypt(m.balancestorage, 1), ''), '0') as numeric) - s.amount as varchar), 0)"
                + " from re_possave s where s.storagekey = @key and s.done = 0 and s.idpromotion is null and s.idmember = m.id; update re_possave set done = 1 where storagekey = @key",
                "key", storagekey);
            return "1";
        }

        public string getMemberById(int accNum, string id)
        {
            return JsonConvert.SerializeObject(Rows("select * from aa_member where id = @id", "id", id).FirstOrDefault());
        }

        /// <summary>The members whose code, name, card code or mobile phone (item) holds the key; the filter is not applied here.</summary>
        public string[] getMembersByKey(int accNum, string key, string item, string filter)
        {
            string column = new[] { "code", "name", "cardcode", "mobilephone" }.FirstOrDefault(c => c.Equals(item, StringComparison.OrdinalIgnoreCase));
            if (column == null)
                throw new BusinessException("Members are not found by " + item);
            return Rows("select * from aa_member where " + column + " like @key order by code", "key", "%" + key + "%").Select(r => JsonConvert.SerializeObject(r)).ToArray();
        }

        public string getCardInfo(int accNum, string key)
        {
            return JsonConvert.SerializeObject(Rows("select * from aa_member where cardcode = @key", "key", key).FirstOrDefault());
        }

        public string[] getCardInfoFromEvery(int accNum, string key)
        {
            return Members("code = @key or cardcode = @key or mobilephone = @key", key);
        }

        public string[] getCardInfoFromCode(int accNum, string key)
        {
            return Members("code = @key", key);
        }

        public string[] getCardInfoFromICCard(int accNum, string key)
        {
            return Members("cardcode = @key", key);
        }

        public string getCodebyID(int accNum, string key)
        {
            var member = Rows("select code from aa_member where id = @id", "id", key).FirstOrDefault();
            return member == null ? "" : member["code"] as string;
        }

        /// <summary>The archive row a changed field of the terminal names by its code (person of the department, member, inventory, store).</summary>
        public string ue_itemchanged(int accNum, string item, string value, string iddepartment)
        {
            switch ((item ?? "").ToLowerInvariant())
            {
                case "person":
                    return JsonConvert.SerializeObject(Rows("select * from aa_person where code = @code and (cast(@department as varchar) is null or iddepartment = @department)",
                        "code", value, "department", (object)iddepartment ?? DBNull.Value).FirstOrDefault());
                case "member":
                case "inventory":
                case "store":
                    return JsonConvert.SerializeObject(Rows("select * from " + (item.ToLowerInvariant() == "store" ? "aa_dr_store" : "aa_" + item.ToLowerInvariant()) + " where code = @code", "code", value).FirstOrDefault());
                default:
                    throw new BusinessException("The POS field " + item + " names no archive");
            }
        }

        private static string[] Members(string where, string key)
        {
            return Rows("select * from aa_member where " + where + " order by code", "key", key).Select(r => JsonConvert.SerializeObject(r)).ToArray();
        }

        private static Dictionary<string, object> Member(string id)
        {
            Dictionary<string, object> member = Rows("select * from aa_member where id = @id", "id", id).FirstOrDefault();
            if (member == null)
                throw new BusinessException("No member " + id);
            return member;
        }

        /// <summary>The rows the SQL selects, with its parameters as name, value pairs.</summary>
        private static List<Dictionary<string, object>> Rows(string sql, params object[] parameters)
        {
            DBSession session = DBSessionFactory.getDBSession();
            for (int i = 0; i < parameters.Length; i += 2)
                session.addParamenter((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            DataTable table = session.findDataTable(sql);
            return table.Rows.Cast<DataRow>().Select(r => table.Columns.Cast<DataColumn>().ToDictionary(c => c.ColumnName, c => r[c] == DBNull.Value ? null : r[c])).ToList();
        }

        private static int Execute(string sql, params object[] parameters)
        {
            DBSession session = DBSessionFactory.getDBSession();
            for (int i = 0; i < parameters.Length; i += 2)
                session.addParamenter((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            return session.executeNonQuery(sql);
        }
    }
}
