/*
 * Holds the lower-case parameter names used in account formulas, the auxiliary-accounting field
 * names, and a lookup from each auxiliary field name to its id column name. Every member except
 * AuxiliaryFieldMapping is a compile-time string. The mapping is built at run time by the static
 * constructor, which the runtime runs once before the class is first used. A caller holding one of
 * the AUX_ names can look up its id column, e.g. "exauxacc3" gives "idexauxacc3".
 */
using System.Collections.Generic;

namespace Ufida.T.TUFO.BP.Common
{
    /// <summary>
    /// 公式的关键字。已经科目余额表对应的字段
    /// </summary>
    public static class FormulaConstants
    {
        #region 科目公式中使用的参数关键字

        /// <summary>
        /// 会计科目参数名
        /// </summary>
        public const string FP_ACCOUNTCODE = "accountcode";

        /// <summary>
        /// 币种参数名
        /// </summary>
        public const string FP_CURRENCY = "currency";

        /// <summary>
        /// 年参数名
        /// </summary>
        public const string FP_YEAR = "year";

        /// <summary>
        /// 月参数名
        /// </summary>
        public const string FP_PERIOD = "period";


        /// <summary>
        /// 期间参数名
        /// </summary>
        public const string FP_TOPERIOD = "toperiod";

        /// <summary>
        /// 借贷方向 参数名
        /// </summary>
        public const string FP_DIRECTION = "direction";

        /// <summary>
        /// 币种属性 参数名
        /// </summary>
        public const string FP_GETVALUE = "getvalue";

        /// <summary>
        /// 开始日期参数名
        /// </summary>
        public const string FP_BEGINDATE = "begindate";

        /// <summary>
        /// 截止日期参数名
        /// </summary>
        public const string FP_ENDDATE = "enddate";

        /// <summary>
        /// 摘要参数名
        /// </summary>
        public const string FP_SUMMARY = "summary";

        /// <summary>
        /// 摘要匹配类型参数名
        /// </summary>
        public const string FP_SUMMARYMATCHINGTYPE = "summarymatchingtype";

        /// <summary>
        /// 凭证过渡参数名
        /// </summary>
        public const string FP_ISPOST = "ispost";

        /// <summary>
        /// 现金流量项目 参数名
        /// </summary>
        public const string FP_XJLLPROJECT = "xjllproject";

        /// <summary>
        /// 对方科目参数名
        /// </summary>
        public const string FP_ADVERSEACCOUNT = "adverseaccount";

        /// <summary>
        /// 是否客户辅助核算参数名
        /// </summary>
        public const string ISAUX_CUSTOMER = "isauxacccustomer";

        /// <summary>
        /// 是否部门辅助核算参数名
        /// </summary>
        public const string ISAUX_DEPARTMENT = "isauxaccdepartment";

        /// <summary>
        /// 是否存货辅助核算参数名
        /// </summary>
        public const string ISAUX_INVENTORY = "isauxaccinventory";

        /// <summary>
        /// 是否职员辅助核算参数名
        /// </summary>
        public const string ISAUX_PERSON = "isauxaccperson";

        /// <summary>
        /// 是否项目辅助核算参数名
        /// </summary>
        public const string ISAUX_PROJECT = "isauxaccproject";

        /// <summary>
        /// 是否供应商辅助核算参数名
        /// </summary>
        public const string ISAUX_SUPPLIER = "isauxaccsupplier";

        /// <summary>
        /// 扩展辅助核算1参数名
        /// </summary>
        public const string ISAUX_ACC1 = "isexauxacc1";

        /// <summary>
        /// 扩展辅助核算2参数名
        /// </summary>
        public const string ISAUX_ACC2 = "isexauxacc2";

        /// <summary>
        /// 扩展辅助核算3参数名
        /// </summary>
        public const string ISAUX_ACC3 = "isexauxacc3";

        /// <summary>
        /// 扩展辅助核算4参数名
        /// </summary>
        public const string ISAUX_ACC4 = "isexauxacc4";

        /// <summary>
        /// 扩展辅助核算5参数名
        /// </summary>
        public const string ISAUX_ACC5 = "isexauxacc5";

        /// <summary>
        /// 扩展辅助核算6参数名
        /// </summary>
        public const string ISAUX_ACC6 = "isexauxacc6";

        /// <summary>
        /// 扩展辅助核算7参数名
        /// </summary>
        public const string ISAUX_ACC7 = "isexauxacc7";

        /// <summary>
        /// 扩展辅助核算8参数名
        /// </summary>
        public const string ISAUX_ACC8 = "isexauxacc8";

        /// <summary>
        /// 扩展辅助核算9参数名
        /// </summary>
        public const string ISAUX_ACC9 = "isexauxacc9";

        /// <summary>
        /// 扩展辅助核算10参数名
        /// </summary>
        public const string ISAUX_ACC10 = "isexauxacc10";

        #endregion
        #region 辅助核算字段
        /// <summary>
        /// Auxiliary field names as written in formulas. Each one is also a key of
        /// AuxiliaryFieldMapping, so renaming one changes the key under which its id column is
        /// found.
        /// </summary>
        public const string AUX_CUSTOMER = "auxacccustomer";
        public const string AUX_DEPARTMENT = "auxaccdepartment";
        public const string AUX_INVENTORY = "auxaccinventory";
        public const string AUX_PERSON = "auxaccperson";
        public const string AUX_PROJECT = "auxaccproject";
        public const string AUX_SUPPLIER = "auxaccsupplier";
        /// <summary>
        /// The ten extended auxiliary fields are numbered 1 to 10. Each maps to the same name with
        /// an "id" prefix.
        /// </summary>
        public const string AUX_ACC1 = "exauxacc1";
        public const string AUX_ACC2 = "exauxacc2";
        public const string AUX_ACC3 = "exauxacc3";
        public const string AUX_ACC4 = "exauxacc4";
        public const string AUX_ACC5 = "exauxacc5";
        public const string AUX_ACC6 = "exauxacc6";
        public const string AUX_ACC7 = "exauxacc7";
        public const string AUX_ACC8 = "exauxacc8";
        public const string AUX_ACC9 = "exauxacc9";
        public const string AUX_ACC10 = "exauxacc10";
        /// <summary>
        /// Comma-separated list of sixteen id columns: the six named auxiliaries, then the ten
        /// extended ones. The literal contains a CR-LF and indentation between the two groups, and
        /// spaces after some commas, so pieces split on commas can carry surrounding whitespace,
        /// e.g. " idauxAccDepartment".
        /// </summary>
        public const string AUXFIELDS = "idauxAccCustomer, idauxAccDepartment, idauxAccInventory, idauxAccPerson, idauxAccProject, idauxAccSupplier,\r\n            idexauxacc1,idexauxacc2,idexauxacc3,idexauxacc4,idexauxacc5,idexauxacc6,idexauxacc7,idexauxacc8,idexauxacc9, idexauxacc10";
        #endregion
        /// <summary>
        /// Maps each of the sixteen AUX_ field names to its id column. It is filled only by the
        /// static constructor, but it is a public field that is not readonly, so it can be changed
        /// or reassigned after initialisation.
        /// </summary>
        public static Dictionary<string, string> AuxiliaryFieldMapping;
        /// <summary>
        /// Runs once, before the first use of FormulaConstants, so the mapping is complete before
        /// any member of the class is read.
        /// </summary>
        static FormulaConstants()
        {
            // Dictionary.Add throws on a repeated key, so the AUX_ constants used as keys below
            // must stay distinct or type initialisation fails.
            AuxiliaryFieldMapping = new Dictionary<string, string>();
            AuxiliaryFieldMapping.Add(AUX_CUSTOMER , "idauxacccustomer");
            AuxiliaryFieldMapping.Add(AUX_DEPARTMENT , "idauxaccdepartment");
            // Values are stored exactly as written, including mixed case such as
            // "idauxAccInventory". The default dictionary compares keys case-sensitively.
            AuxiliaryFieldMapping.Add(AUX_INVENTORY, "idauxAccInventory");
            AuxiliaryFieldMapping.Add(AUX_PERSON , "idauxaccperson");
            AuxiliaryFieldMapping.Add(AUX_PROJECT , "idauxaccproject");
            AuxiliaryFieldMapping.Add(AUX_SUPPLIER ,"idauxaccsupplier");
            // Extended auxiliaries 1 to 10 follow one pattern: key "exauxaccN" gives
            // "idexauxaccN".
            AuxiliaryFieldMapping.Add(AUX_ACC1 , "idexauxacc1");
            AuxiliaryFieldMapping.Add(AUX_ACC2 , "idexauxacc2");
            AuxiliaryFieldMapping.Add(AUX_ACC3 , "idexauxacc3");
            AuxiliaryFieldMapping.Add(AUX_ACC4 , "idexauxacc4");
            AuxiliaryFieldMapping.Add(AUX_ACC5 , "idexauxacc5");
            AuxiliaryFieldMapping.Add(AUX_ACC6 , "idexauxacc6");
            AuxiliaryFieldMapping.Add(AUX_ACC7 , "idexauxacc7");
            AuxiliaryFieldMapping.Add(AUX_ACC8 , "idexauxacc8");
            AuxiliaryFieldMapping.Add(AUX_ACC9 , "idexauxacc9");
            AuxiliaryFieldMapping.Add(AUX_ACC10 , "idexauxacc10");
        }

    }
}
