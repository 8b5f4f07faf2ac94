/*
 * Static helpers turn parts of parsed formula arguments into the IDs, periods, dates and SQL
 * fragments that queries need. Code lookups take two routes: GetCurrencyIdByCode asks the shared
 * currency service, while ReturnDTOId either reads a table name with raw SQL or gets a DTO type
 * from GetDTOByName and searches it with OQL. ReturnValuesByTitle rebuilds the auxiliary
 * accounting map from its service on every call, keyed by title without regard to case. The period
 * helpers query periods after or before a given one and return the n-th, and the
 * GetAuxaccSearchContion overloads turn key/value filter pairs into select-list and where-clause
 * text, quoting values through EscapeQuote.
 */
namespace Ufida.T.TUFO.BP.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Ufida.T.AA.DTO;
    using Ufida.T.AA.FI.DTO;
    using Ufida.T.AA.Interface;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.Dal;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.FormReport.DTO;
    using Ufida.T.EAP.Privilege.DTO;
    using Ufida.T.SM.AccountInfo.DTO;
    using Ufida.T.SM.AuxAccounting.DTO;
    using Ufida.T.SM.AuxAccounting.Interface;
    using Ufida.T.SM.FunctionEnableSetting.Interface;
    using Ufida.T.SM.PeriodSetting.DTO;

    /// <summary>
    /// All members are static; the abstract modifier and protected constructor stop direct
    /// instantiation while subclasses can still reach the protected currencyService field.
    /// </summary>
    public abstract class FormulaUtil
    {
        /// <summary>
        /// Resolved once when the type is first initialized and reused by every later
        /// GetCurrencyIdByCode call; because of the as cast it is null if the factory returns
        /// something that is not an ICurrencyService.
        /// </summary>
        protected static ICurrencyService currencyService = ServiceFactory.getService<ICurrencyService>() as ICurrencyService;

        protected FormulaUtil()
        {
        }

        /// <summary>
        /// 比较轮准辅助核算反比。
        /// </summary>
        /// <param name="a">基准</param>
        /// <param name="b">用于比较的</param>
        /// <param name="accoutvalue">符合基准的辅助核算ID</param>
        /// <returns>比较结果</returns>
        public static bool CompareArrayequals(string[] a, string[] b, out string accoutvalue)
        {
            // The first element of b is handed out before any check, so it is set even when the
            // method returns false; b must be non-null with at least one element or this line
            // throws.
            accoutvalue = b[0];

            int length = b.Length;

            // A null a throws here, and arrays of different lengths never match, whatever their
            // contents.
            if (a.Length != b.Length)
            {
                return false;
            }

            // Only indexes 1 to length-2 are compared, so the first and last elements play no
            // part: {"x","p","q","y"} and {"z","p","q","w"} match and yield "z". With two or fewer
            // elements the loop does not run, and equal lengths alone give true.
            for (int i = 1; i < length - 1; i++)
            {
                // String equality here is ordinal and case-sensitive.
                if (a[i] != b[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// check 字符串里面是否包含这个信息
        /// </summary>
        /// <param name="str"></param>
        /// <param name="strchar"></param>
        /// <returns></returns>
        public static bool CheckCharInString(string str, string strchar)
        {
            // A null or empty list counts as containing any value, so true comes back without a
            // search.
            if(string.IsNullOrEmpty(str))
            { return true; }

            // Items are split on commas without trimming and compared exactly, so "a, b" does not
            // contain "b", because its second item is " b".
            string[] strlist = str.Split(',');
            foreach (string item in strlist)
            {
                if (item == strchar)
                {
                    return true; 
                }
            }

            return false;
        }

        /// <summary>
        ///  校验是否公式名称是否是新公式
        /// </summary>
        /// <param name="formulaName">公式名称</param>
        /// <returns>true/false</returns>
        public static bool IsNewFormula(string formulaName)
        {
            // Upper-casing makes the match ignore case, so "fjyfs" counts; a null name throws
            // here. Only the two codes below return true.
            formulaName = formulaName.ToUpper();

            if (formulaName == "FJYFS")
            {
                return true;
            }

            if (formulaName == "ZJTXFS")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 返回公式的全名。
        /// </summary>
        /// <param name="value">分析后的每个列表</param>
        /// <returns>除开最后一项的那个内容的所用的函数</returns>
        public static string GetFormulName(string[] value)
        {
            // A null or one-element array has no second-to-last item, so an empty string is
            // returned instead of throwing.
            if (value == null || value.Length < 2)
            {
                return string.Empty;
            }

            int valuelen = value.Length;

            // The item just before the last one is taken and lower-cased: for {"acc","QM","y"} the
            // result is "qm".
            return value[valuelen - 2].ToLower();
        }

        /// <summary>
        /// 通过币种编码返回币种id
        /// </summary>
        /// <param name="code">币种编码</param>
        /// <returns>币种ID</returns>
        public static string GetCurrencyIdByCode(string code)
        {
            // The code is placed in a quoted literal after its single quotes are doubled, so a
            // code a'b becomes 'a''b' in the condition.
            string strwhere = " code = '" + EscapeQuote(code) + "'  ";

            // The shared currencyService field must be non-null here.
            IList list = currencyService.FindList(strwhere);

            // Only the first match is used; no match, or a null first entry, yields an empty
            // string rather than null.
            if (list.Count > 0)
            {
                CurrencyDTO dto = (CurrencyDTO)list[0];

                if (dto != null)
                {
                    return dto.ID.ToString();
                }

                return string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// 根据期间类型及当前期间，获取后n个期间的信息
        /// </summary>
        /// <param name="curentPeriodDTO">当前期间</param>
        /// <param name="num">n</param>
        /// <returns>期间信息</returns>
        public static PeriodDTO GetNextNumPeriodInfo(PeriodDTO curentPeriodDTO, int num)
        {
            PeriodDTO result = null;
            // Periods that begin strictly after the current period's end date are taken, nearest
            // first because of the ascending sort; the end date is inserted in its default text
            // form.
            string nextPeroidswhereOql = string.Format(" begindate>'{0}' order by begindate asc ", curentPeriodDTO.EndDate);
            OqlCommand nextPeroidscmd = new OqlCommand();
            // The OQL asks for at most num rows, so the list holds the next num periods in order.
            nextPeroidscmd.SelectOql = "top " + num + " this.*";
            nextPeroidscmd.WhereOql = nextPeroidswhereOql;
            NewDTOPersister nextPeroidspersister = new NewDTOPersister();
            IList nextPeroidsList = nextPeroidspersister.Search(new PeriodDTO(), nextPeroidscmd);

            // When fewer than num later periods exist, for example when asking three ahead with
            // only two defined, null is returned instead of the last one found.
            if (nextPeroidsList == null || nextPeroidsList.Count < num)
            {
                return null;
            }

            // The last of the num rows is the n-th period ahead: with num 3 it is the third period
            // after the current one.
            result = nextPeroidsList[nextPeroidsList.Count - 1] as PeriodDTO;

            return result;
        }

        /// <summary>
        /// 根据期间类型及当前期间，获取前n个期间的信息
        /// </summary>
        /// <param name="curentPeriodDTO">当前期间</param>
        /// <param name="num">n</param>
        /// <returns>期间信息</returns>
        public static PeriodDTO GetPreNumPeriodInfo(PeriodDTO curentPeriodDTO, int num)
        {
            PeriodDTO result = null;
            // Mirror of the next-period lookup: periods ending strictly before the current begin
            // date, newest first by begin date, so row n is the n-th period back.
            string nextPeroidswhereOql = string.Format(" enddate<'{0}' order by begindate desc ", curentPeriodDTO.BeginDate);
            OqlCommand nextPeroidscmd = new OqlCommand();
            nextPeroidscmd.SelectOql = "top " + num + " this.*";
            nextPeroidscmd.WhereOql = nextPeroidswhereOql;
            NewDTOPersister nextPeroidspersister = new NewDTOPersister();
            IList nextPeroidsList = nextPeroidspersister.Search(new PeriodDTO(), nextPeroidscmd);

            // Too few earlier periods, such as near the first defined period, give null.
            if (nextPeroidsList == null || nextPeroidsList.Count < num)
            {
                return null;
            }

            // With num 1 this is the period immediately before the current one.
            result = nextPeroidsList[nextPeroidsList.Count - 1] as PeriodDTO;

            return result;
        }

        /// <summary>
        /// 补齐时间 返回补齐00:00:00时间
        /// </summary>
        /// <param name="sdate">带分秒的时间</param>
        /// <returns>短时间</returns>
        public static String GetStartTime(String sdate)
        {
            string startime = sdate;
            DateTime dt;
            // Text that does not parse, including null, falls through and is returned unchanged.
            if (DateTime.TryParse(sdate, out dt))
            {
                // Only the first ten characters, the yyyy-MM-dd date part, are kept, so the
                // 12-hour hh field cannot affect the result; midnight is then appended as text.
                startime = dt.ToString("yyyy-MM-dd hh:mm:ss").Substring(0, 10) + " 00:00:00";
            }
            return startime;
        }

        /// <summary>
        /// 补齐时间 返回补齐23:59:59时间
        /// </summary>
        /// <param name="strend">带分秒的时间</param>
        /// <returns>短时间 + 23:59:59</returns>
        public static String GetEndTime(String strend)
        {
            string endtime = strend;
            DateTime dt;
            if (DateTime.TryParse(strend, out dt))
            {
                // Same date truncation as GetStartTime, with the last second of the day appended
                // so the value can serve as an inclusive upper bound for that day.
                endtime = dt.ToString("yyyy-MM-dd hh:mm:ss").Substring(0, 10) + " 23:59:59";
            }
            return endtime;
        }

        /// <summary>
        /// Builds a fresh map from auxiliary accounting title to a four-item array of ID, Name,
        /// Title and DTOName, read from the service on each call; titles are compared without
        /// regard to case.
        /// </summary>
        public static Dictionary<string, string[]> ReturnAuxiliaryAccountingList()
        {
            //将辅助核算信息存储在一个集合中
            Dictionary<string, string[]> dicAuxiliaryAccounting = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
            string[] auxiliaryAccountingData = null;

            IAuxiliaryAcconting service = ServiceFactory.getService<IAuxiliaryAcconting>() as IAuxiliaryAcconting;

            IList<AuxiliaryAccountingDTO> getAuxiliaryAccountsList = service.GetAuxiliaryAccounts();

            foreach (AuxiliaryAccountingDTO item in getAuxiliaryAccountsList)
            {
                auxiliaryAccountingData = new string[4];

                auxiliaryAccountingData[0] = item.ID.ToString();
                auxiliaryAccountingData[1] = item.Name;
                auxiliaryAccountingData[2] = item.Title;
                auxiliaryAccountingData[3] = item.DTOName;

                // Add throws if two accounts share a title, including titles that differ only in
                // case, because of the case-insensitive comparer.
                dicAuxiliaryAccounting.Add(item.Title, auxiliaryAccountingData);
            }

            return dicAuxiliaryAccounting;
        }

        /// <summary>
        /// 据key去val。
        /// </summary>
        /// <param name="key">辅助核算的键值</param>
        /// <returns>辅助核算的值</returns>
        public static string[] ReturnValuesByTitle(string key)
        {
            // The whole map is rebuilt through the service on each call, so repeated lookups
            // repeat the service query.
            Dictionary<string, string[]> keyWordList = ReturnAuxiliaryAccountingList();
            string[] value = null;

            // On a miss TryGetValue leaves value null, so both branches return null for an unknown
            // title; a null key throws.
            if (keyWordList.TryGetValue(key, out value))
            {
                return value;
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Returns the DTOId by sql.
        /// </summary>
        /// <param name="dtoName">Name of the dTO.</param>
        /// <param name="code">The code.</param>
        /// <returns>DTOId.</returns>
        public static string ReturnDTOId(string dtoName, string code)
        {
            DBSession session = DBSessionFactory.getDBSession();

            // Any DTO name containing this text takes the raw SQL path, not just an exact match;
            // GetDTOByName has no case for such names and would throw.
            if (dtoName.Contains("UserDefineArticleDTO"))
            {
                // The table behind the DTO is found by joining Eap_AuxiliaryAccounting to eap_dto
                // on the DTO name.
                string sql = " select b.TableName as TableName from Eap_AuxiliaryAccounting a inner join eap_dto b on a.DTOName = b.Name where a.DTOName = '" + EscapeQuote(dtoName) + "'";
                object objTableName = session.findValue(sql);

                // With no table found, no ID can be looked up, so an empty string is returned.
                if (objTableName == null)
                {
                    return string.Empty;
                }

                // The table name read above goes straight into the FROM clause; only the code is
                // quote-escaped.
                string sqlByUser = " select id from " + objTableName.ToString() + " where code = '" + EscapeQuote(code) + "'";
                object objUserId = session.findValue(sqlByUser);

                if (objUserId == null)
                {
                    return string.Empty;
                }

                return objUserId.ToString();
            }
            else
            {
                // Names outside GetDTOByName's list throw from there, so this path ends in an
                // exception rather than an empty string.
                DTO dto = GetDTOByName(dtoName);

                if (dto == null)
                {
                    return string.Empty;
                }

                string strWhere = " code = '" + EscapeQuote(code) + "' ";

                OqlCommand oql = new OqlCommand();
                // Only the id column is selected, with StandardLevel 1 and associations off, the
                // same settings KeyWordBP.FindList uses.
                oql.SelectOql = "id";
                oql.WhereOql = strWhere;
                oql.StandardLevel = 1;
                oql.IncludeAssociation = false;

                NewDTOPersister np = new NewDTOPersister();
                IList tempList = np.Search(dto, oql);

                // No DTO with this code yields an empty string.
                if (tempList.Count == 0)
                {
                    return string.Empty;
                }

                // With several matches, the first row's ID is returned.
                dto = tempList[0] as DTO;

                return dto.ID.ToString();
            }
        }

        /// <summary>
        /// 通过类名称获取DTO对象。
        /// </summary>
        /// <param name="dtoName">DTO名称</param>
        /// <returns>DTO</returns>
        public static DTO GetDTOByName(string dtoName)
        {
            DTO result = null;

            // Matching is exact and case-sensitive on the class name; each call returns a new
            // empty instance, which ReturnDTOId passes to the persister as the type to search.
            switch (dtoName)
            {
                case "DepartmentDTO":
                    result = new DepartmentDTO();
                    break;
                case "PersonDTO":
                    result = new PersonDTO();
                    break;
                case "PartnerDTO":
                    result = new PartnerDTO();
                    break;
                case "InventoryDTO":
                    result = new InventoryDTO();
                    break;
                case "ProjectDTO":
                    result = new ProjectDTO();
                    break;
                case "WarehouseDTO":
                    result = new WarehouseDTO();
                    break;
                case "InvLocationDTO":
                    result = new InvLocationDTO();
                    break;
                case "ExpenseItemDTO":
                    result = new ExpenseItemDTO();
                    break;
                case "IncomeDTO":
                    result = new IncomeDTO();
                    break;
                case "InventoryClassDTO":
                    result = new InventoryClassDTO();
                    break;
                case "PartnerClassDTO":
                    result = new PartnerClassDTO();
                    break;
                case "DocumentsUsageDTO":
                    result = new DocumentsUsageDTO();
                    break;
                case "RdStyleDTO":
                    result = new RdStyleDTO();
                    break;
                case "SettleStyleDTO":
                    result = new SettleStyleDTO();
                    break;
                case "DistrictDTO":
                    result = new DistrictDTO();
                    break;
                case "UserDTO":
                    result = new UserDTO();
                    break;
                case "BankAccountDTO":
                    result = new BankAccountDTO();
                    break;
                case "ProjectClassDTO":
                    result = new ProjectClassDTO();
                    break;
                default:
                    // Unknown names throw a plain Exception with no message.
                    throw new Exception();
            }

            return result;
        }

        /// <summary>
        /// 获取辅助表头信息的合计之后的SQL。
        /// </summary>
        ///  <param name="auxAccList">集合</param>
        /// <param name="feildacc">辅助表头字段</param>
        /// <param name="whereacc">辅助表头条件</param>
        /// <param name="isAccWhere">is开头条件</param>
        public static void GetAuxaccSearchContion(List<KeyValuePair<string, string>> auxAccList, out string feildacc, out string whereacc, out string isAccWhere)
        {
            // All outputs start empty, so an empty list produces empty strings; each fragment
            // added below starts with a comma or " and ", so it can be appended directly after an
            // existing select list or condition.
            feildacc = string.Empty;
            whereacc = string.Empty;
            isAccWhere = string.Empty;

            if (auxAccList.Count > 0)
            {
                foreach (KeyValuePair<string, string> item in auxAccList)
                {
                    // Pairs with an empty key or value are skipped and add nothing, not even the
                    // is-flag condition.
                    if (item.Key != string.Empty && item.Value != string.Empty)
                    {
                        // The value ## selects the column without filtering on it:
                        // ("auxaccperson","##") adds ",idauxaccperson" and no where text.
                        if (item.Value == "##")
                        {
                            feildacc = feildacc + ",id" + item.Key;
                        }

                        // The value ** adds a condition that no row meets, so the query returns
                        // nothing; its column is not added to the select list.
                        if (item.Value == "**")
                        {
                            whereacc = whereacc + " and 1<>1 ";
                        }
                        else if (item.Key == "auxaccdepartment" && item.Value != "##")
                        {
                            feildacc = feildacc + ",id" + item.Key;

                            // For the department key, rows listed as its children in
                            // AA_ParentDepartment are matched: ("auxaccdepartment","D1") adds "
                            // and idauxaccdepartment in ( select idSon ... where idParent='D1') ".
                            // The key comparison is exact and case-sensitive.
                            whereacc = whereacc + " and id" + item.Key + " in ( select idSon from dbo.AA_ParentDepartment where idParent='" + EscapeQuote(item.Value) + "') ";
                        }
                        else if (item.Value != "##")
                        {
                            feildacc = feildacc + ",id" + item.Key;

                            // Any other key is filtered by equality: ("auxaccproject","P7") adds "
                            // and idauxaccproject='P7' ".
                            whereacc = whereacc + " and id" + item.Key + "='" + EscapeQuote(item.Value) + "' ";
                        }

                        // Every pair that passed the empty check adds an is<key>='1' condition,
                        // whatever its value, including ## and ** pairs.
                        isAccWhere = isAccWhere + " and is" + item.Key + "='1'";
                    }
                }
            }
        }

        /// <summary>
        /// 获取辅助表头信息的合计之后的SQL。
        /// </summary>
        ///  <param name="auxAccList">集合</param>
        /// <param name="feildacc">辅助表头字段</param>
        /// <param name="whereacc">辅助表头条件</param>
        public static void GetAuxaccSearchContion(List<KeyValuePair<string, string>> auxAccList, out string feildacc, out string whereacc)
        {
            // Simpler variant with no is-flag output and no department subquery.
            feildacc = string.Empty;
            whereacc = string.Empty;

            if (auxAccList.Count > 0)
            {
                foreach (KeyValuePair<string, string> item in auxAccList)
                {
                    if (item.Key != string.Empty && item.Value != string.Empty)
                    {
                        // Every non-empty pair adds its column, even when the value is **.
                        feildacc = feildacc + ",id" + item.Key;

                        if (item.Value == "**")
                        {
                            whereacc = whereacc + " and 1<>1 ";
                        }
                        else
                        {
                            // Here ## has no special meaning and is compared as a literal value,
                            // and the department key gets plain equality rather than the parent
                            // lookup.
                            whereacc = whereacc + " and id" + item.Key + "='" + EscapeQuote(item.Value) + "' ";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the acc information DTO.
        /// </summary>
        /// <param name="moduleName">Name of the module.</param>
        /// <param name="functionName">Name of the function.</param>
        /// <returns>AccInformationDTO.</returns>
        public static AccInformationDTO GetAccInformationDTO(string moduleName, string functionName)
        {
            // The service is resolved on each call, and its GetAccountInfo result is returned as
            // is.
            IFunctionEnable service = ServiceFactory.getService<IFunctionEnable>() as IFunctionEnable;
            return service.GetAccountInfo(moduleName, functionName);
        }

        /// <summary>
        /// 转义字符串中的单引号
        /// </summary>
        /// <param name="value">待转义的值</param>
        /// <returns>转义后的值</returns>
        private static string EscapeQuote(string value)
        {
            // Doubling each single quote keeps a value inside a SQL string literal, so a'b becomes
            // a''b; null stays null, and string concatenation then turns it into empty text.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
