/*
 * Parses an auxiliary-accounting argument such as [a="x",b=y] into an ordered list of key/value
 * pairs, one per recognised item. Each item's title is looked up through
 * FormulaUtil.ReturnValuesByTitle; element 1 of the lookup picks a fixed lowercase key, and
 * element 3 together with the item's value is passed to FormulaUtil.ReturnDTOId to find an id. The
 * stored value is that id, or "**" when text was given but no id was found, or "##" when the value
 * was empty. Verify and SqlWhere add nothing here and are virtual, so derived parameters decide
 * how AuxAcc is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Ufida.T.TUFO.Interface;
using Ufida.T.TUFO.BP.Companent.BaseInfo;
using Ufida.T.TUFO.BP.Common;
using Ufida.T.EAP.CBSManager;
using Ufida.T.EAP.Dal.MainDB.DTO;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.SUWorkBench.DTO;
using Ufida.T.SM.TaskProcess.DTO.ZT;
using Ufida.T.SM.LANVAVIA;
using Ufida.T.SM.LANVAVIA.Common;
using Ufida.T.SM.UserManagementAdmin.DTO;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.BAP.QueryScheme.DTO;
using Ufida.T.BAP.Queryable;
using Ufida.T.GL.BankEntry.DTO;
using Ufida.T.BAP.Utils;

namespace Ufida.T.TUFO.BP.Parameter.Base
{
    public class AuxAccBase : IParameter
    {
        /// <summary>
        /// Null when the constructor received null; otherwise a possibly empty list in input order,
        /// duplicates kept.
        /// </summary>
        public List<KeyValuePair<string, string>> AuxAcc
        {
            get { return _auxAcc; }
        }
        /// <summary>
        /// Initialised here so the constructor can add to it directly.
        /// </summary>
        private List<KeyValuePair<string, string>> _auxAcc = new List<KeyValuePair<string, string>>();
        //使用KeyValuePair 以memo-memoValue string[]{memova,memovalue}

        public AuxAccBase(string strAuxAcc)
        {
            // Null input leaves AuxAcc null rather than empty, so readers must check for both.
            if (strAuxAcc == null)
            {
                _auxAcc = null;
                return;
            }
            // All square brackets are removed wherever they appear, not only at the ends:
            // "[a=\"x\",b]" becomes "a=\"x\",b".
            string result = strAuxAcc.Replace("[", string.Empty).Replace("]", string.Empty).ToString();
            // The split is a plain one on commas, so a value that itself contains a comma is cut
            // in two.
            string[] strs = result.Split(',');
            foreach (string item in strs)
            {
                // Only the text between the first and second '=' is used as the value: "a=x=y"
                // gives title a and value x.
                string[] type = item.Split('=');
                // Items without '=' are skipped silently; in the example above, "b" adds nothing.
                if (type.Length >= 2)
                {
                    string[] strtype = Ufida.T.TUFO.BP.Common.FormulaUtil.ReturnValuesByTitle(type[0]);
                    // A title unknown to the lookup also adds nothing; a known title must yield an
                    // array of at least four elements, or the reads below throw
                    // IndexOutOfRangeException.
                    if (strtype != null)
                    {
                        string strsetwh = type[1];
                        // Double quotes are stripped from anywhere in the value, so "\"x\""
                        // becomes x before the id lookup.
                        if (!string.IsNullOrEmpty(strsetwh) && strsetwh.Contains("\""))
                        {
                            strsetwh = strsetwh.Replace("\"", string.Empty);
                        }
                        string strmemo = strtype[1];
                        // An empty result here means no id matched; the case branches then choose
                        // between the two markers based on whether the value text was empty.
                        string strmemovalue = Ufida.T.TUFO.BP.Common.FormulaUtil.ReturnDTOId(strtype[3], strsetwh);

                        // Each case adds exactly one pair and differs only in its key; a title
                        // whose element 1 matches none of the cases is dropped.
                        switch (strmemo)
                        {
                            // Department: an id found for a="01" stores ("auxaccdepartment", id);
                            // a="zz" with no match stores "**"; a= with an empty value stores
                            // "##".
                            case "AuxAccDepartment":
                                if (!string.IsNullOrEmpty(strmemovalue))
                                {
                                    _auxAcc.Add(new KeyValuePair<string, string>("auxaccdepartment", strmemovalue));
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strsetwh))
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("auxaccdepartment", "**"));
                                    }
                                    else
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("auxaccdepartment", "##"));
                                    }
                                }
                                break;
                            // Person: same rule, key "auxaccperson".
                            case "AuxAccPerson":
                                if (!string.IsNullOrEmpty(strmemovalue))
                                {
                                    _auxAcc.Add(new KeyValuePair<string, string>("auxaccperson", strmemovalue));
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strsetwh))
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("auxaccperson", "**"));
                                    }
                                    else
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("auxaccperson", "##"));
                                    }
                                }
                                break;
                            // Customer: same rule, key "auxacccustomer".
                            case "AuxAccCustomer":
                                if (!string.IsNullOrEmpty(strmemovalue))
                                {
                                    _auxAcc.Add(new KeyValuePair<string, string>("auxacccustomer", strmemovalue));
                                }
                                else
                                {

                                    if (!string.IsNullOrEmpty(strsetwh))
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("auxacccustomer", "**"));
                                    }
                                    else
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("auxacccustomer", "##"));
                                    }

                                }
                                break;
                            // Supplier: same rule, key "auxaccsupplier".
                            case "AuxAccSupplier":
                                if (!string.IsNullOrEmpty(strmemovalue))
                                {
                                    _auxAcc.Add(new KeyValuePair<string, string>("auxaccsupplier", strmemovalue));
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strsetwh))
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("auxaccsupplier", "**"));
                                    }
                                    else
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("auxaccsupplier", "##"));
                                    }
                                }
                                break;
                            // Inventory: same rule, key "auxaccinventory".
                            case "AuxAccInventory":
                                if (!string.IsNullOrEmpty(strmemovalue))
                                {
                                    _auxAcc.Add(new KeyValuePair<string, string>("auxaccinventory", strmemovalue));
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strsetwh))
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("auxaccinventory", "**"));
                                    }
                                    else
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("auxaccinventory", "##"));
                                    }
                                }
                                break;
                            // Project: same rule, key "auxaccproject".
                            case "AuxAccProject":
                                if (!string.IsNullOrEmpty(strmemovalue))
                                {
                                    _auxAcc.Add(new KeyValuePair<string, string>("auxaccproject", strmemovalue));
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strsetwh))
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("auxaccproject", "**"));
                                    }
                                    else
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("auxaccproject", "##"));
                                    }
                                }
                                break;
                            // The ten extended items map ExAuxAccN to key "exauxaccN" with the
                            // same id / "**" / "##" rule; this one gives "exauxacc1".
                            case "ExAuxAcc1":
                                if (!string.IsNullOrEmpty(strmemovalue))
                                {
                                    _auxAcc.Add(new KeyValuePair<string, string>("exauxacc1", strmemovalue));
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strsetwh))
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc1", "**"));
                                    }
                                    else
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc1", "##"));
                                    }
                                }
                                break;
                            // Key "exauxacc2".
                            case "ExAuxAcc2":
                                if (!string.IsNullOrEmpty(strmemovalue))
                                {
                                    _auxAcc.Add(new KeyValuePair<string, string>("exauxacc2", strmemovalue));
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strsetwh))
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc2", "**"));
                                    }
                                    else
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc2", "##"));
                                    }
                                }
                                break;
                            // Key "exauxacc3".
                            case "ExAuxAcc3":
                                if (!string.IsNullOrEmpty(strmemovalue))
                                {
                                    _auxAcc.Add(new KeyValuePair<string, string>("exauxacc3", strmemovalue));
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strsetwh))
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc3", "**"));
                                    }
                                    else
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc3", "##"));
                                    }
                                }
                                break;
                            // Key "exauxacc4".
                            case "ExAuxAcc4":
                                if (!string.IsNullOrEmpty(strmemovalue))
                                {
                                    _auxAcc.Add(new KeyValuePair<string, string>("exauxacc4", strmemovalue));
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strsetwh))
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc4", "**"));
                                    }
                                    else
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc4", "##"));
                                    }
                                }
                                break;
                            // Key "exauxacc5".
                            case "ExAuxAcc5":
                                if (!string.IsNullOrEmpty(strmemovalue))
                                {
                                    _auxAcc.Add(new KeyValuePair<string, string>("exauxacc5", strmemovalue));
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strsetwh))
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc5", "**"));
                                    }
                                    else
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc5", "##"));
                                    }
                                }
                                break;
                            // Key "exauxacc6".
                            case "ExAuxAcc6":
                                if (!string.IsNullOrEmpty(strmemovalue))
                                {
                                    _auxAcc.Add(new KeyValuePair<string, string>("exauxacc6", strmemovalue));
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strsetwh))
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc6", "**"));
                                    }
                                    else
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc6", "##"));
                                    }
                                }
                                break;
                            // Key "exauxacc7".
                            case "ExAuxAcc7":
                                if (!string.IsNullOrEmpty(strmemovalue))
                                {
                                    _auxAcc.Add(new KeyValuePair<string, string>("exauxacc7", strmemovalue));
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strsetwh))
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc7", "**"));
                                    }
                                    else
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc7", "##"));
                                    }
                                }
                                break;
                            // Key "exauxacc8".
                            case "ExAuxAcc8":
                                if (!string.IsNullOrEmpty(strmemovalue))
                                {
                                    _auxAcc.Add(new KeyValuePair<string, string>("exauxacc8", strmemovalue));
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strsetwh))
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc8", "**"));
                                    }
                                    else
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc8", "##"));
                                    }
                                }
                                break;
                            // Key "exauxacc9".
                            case "ExAuxAcc9":
                                if (!string.IsNullOrEmpty(strmemovalue))
                                {
                                    _auxAcc.Add(new KeyValuePair<string, string>("exauxacc9", strmemovalue));
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strsetwh))
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc9", "**"));
                                    }
                                    else
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc9", "##"));
                                    }
                                }
                                break;
                            // Key "exauxacc10"; the match is exact, so it does not collide with
                            // "ExAuxAcc1".
                            case "ExAuxAcc10":
                                if (!string.IsNullOrEmpty(strmemovalue))
                                {
                                    _auxAcc.Add(new KeyValuePair<string, string>("exauxacc10", strmemovalue));
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(strsetwh))
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc10", "**"));
                                    }
                                    else
                                    {
                                        _auxAcc.Add(new KeyValuePair<string, string>("exauxacc10", "##"));
                                    }
                                }
                                break;
                            // Any other name adds nothing and raises no error.
                            default:
                                break;
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 辅助核算验证
        /// </summary>
        /// <returns>true</returns>
        public virtual bool Verify()
        {
            // Always passes, whatever was parsed, including a null AuxAcc.
            return true;
        }

        /// <summary>
        /// 辅助核算sqlwhere
        /// </summary>
        /// <returns>string.empty</returns>
        public virtual string SqlWhere()
        {
            // Contributes no filter here, so FormulaBase.CombinationSql adds only its " and "
            // prefix for this parameter.
            return string.Empty;
        }
    }
}
