namespace Ufida.T.TUFO.BP.Common
{
    /// <summary>
    /// 通用常量
    /// </summary>
    public class NormalConst
    {
        /// <summary>
        /// 期末处理常量
        /// </summary>
        public static class TermianlProcessKey
        {
            /// <summary>
            /// Account 科目
            /// </summary>
            public const string KEY_ACCOUNT = "Account";

            /// <summary>
            /// AutoWriteOff自动转销处理
            /// </summary>
            public const string KEY_AUTOWRITEOFF = "AutoWriteOff";

            /// <summary>
            /// PERIODBEGIN结转本年利润
            /// </summary>
            public const string KEY_PERIODBEGIN = "PERIODBEGIN";
        }

        /// <summary>
        /// 期间结账 期初余额表需要更新的列名称
        /// </summary>
        public static class PeriodCloseNewYearStatus
        {
            /// <summary>
            /// 科目不为空，凭证不为空
            /// </summary>
            public const string ACCOUNT_EXIST_DOC_EXIST = "ACCOUNTEXISTDOCEXIST";

            /// <summary>
            /// 科目不为空，凭证为空
            /// </summary>
            public const string ACCOUNT_EXIST_DOC_NULL = "ACCOUNTEXISTDOCNULL";

            /// <summary>
            /// 科目为空
            /// </summary>
            public const string ACCOUNT_NULL = "ACCOUNTNULL";

            /// <summary>
            /// 期初不为空
            /// </summary>
            public const string PERIODBEGIN_EXIST = "PERIODBEGINEXIST";

            /// <summary>
            /// 期初为空
            /// </summary>
            public const string PERIODBEGIN_NULL = "PERIODBEGINNULL";
        }

        /// <summary>
        /// 公式简码
        /// </summary>
        public static class FormulaCode
        {
            /// <summary>
            /// 借方
            /// </summary>
            public const string DFS = "gl_formula_011";

            /// <summary>
            /// 发生
            /// </summary>
            public const string FS = "gl_formula_005";

            /// <summary>
            /// 净额
            /// </summary>
            public const string JE = "gl_formula_009";

            /// <summary>
            /// 累计发生
            /// </summary>
            public const string LFS = "gl_formula_007";

            /// <summary>
            /// 期初
            /// </summary>
            public const string QC = "gl_formula_001";

            /// <summary>
            /// 期末
            /// </summary>
            public const string QM = "gl_formula_002";

            /// <summary>
            /// 上借方
            /// </summary>
            public const string SDFS = "gl_formula_012";

            /// <summary>
            /// 上发生
            /// </summary>
            public const string SFS = "gl_formula_006";

            /// <summary>
            /// 上净额
            /// </summary>
            public const string SJE = "gl_formula_010";

            /// <summary>
            /// 上累计发生
            /// </summary>
            public const string SLFS = "gl_formula_008";

            /// <summary>
            /// 上期初
            /// </summary>
            public const string SQC = "gl_formula_003";

            /// <summary>
            /// 上期末
            /// </summary>
            public const string SQM = "gl_formula_004";

            /// <summary>
            /// 现金流量
            /// </summary>
            public const string XJLL = "gl_formula_013";
        }

        /// <summary>
        /// 期初数据列表列名称
        /// </summary>
        public static class AccountPeriodBeginColName
        {
            /// <summary>
            /// 会计科目单位
            /// </summary>
            public const string ACCOUNTDTOUNIT = "AccountDTO_Unit";

            /// <summary>
            /// Column name for the amount field of the period-begin list.
            /// </summary>
            public const string AMOUNT = "Amount";

            /// <summary>
            /// 辅助账客户
            /// </summary>
            public const string AUXACCCUSTOMER = "AuxAccCustomer";

            /// <summary>
            /// 辅助账部门
            /// </summary>
            public const string AUXACCDEPARTMENT = "AuxAccDepartment";

            /// <summary>
            /// 辅助账存货
            /// </summary>
            public const string AUXACCINVENTORY = "AuxAccInventory";

            /// <summary>
            /// 辅助账员工
            /// </summary>
            public const string AUXACCPERSON = "AuxAccPerson";

            /// <summary>
            /// 人员部门
            /// </summary>
            public const string AUXACCPERSON_DEPARTMENT = "AuxAccPersonDepartment";

            /// <summary>
            /// 辅助账项目
            /// </summary>
            public const string AUXACCPROJECT = "AuxAccProject";

            /// <summary>
            /// 辅助账供应商
            /// </summary>
            public const string AUXACCSUPPLIER = "AuxAccSupplier";
            /// <summary>
            /// Column name for the currency DTO field of the period-begin list.
            /// </summary>
            public const string AUXCURRENCYDTO = "CurrencyDTO";
            public const string CUMAMOUNTCR = "CumAmountCr";
            public const string CUMAMOUNTDR = "CumAmountDr";
            public const string CUMORIGAMOUNTCR = "CumOrigAmountCr";
            public const string CUMORIGAMOUNTDR = "CumOrigAmountDr";
            public const string CUMQUANTITYCR = "CumQuantityCr";
            public const string CUMQUANTITYDR = "CumQuantityDr";
            public const string CURRENCY = "Currency";

            /// <summary>
            /// 自由核算项1
            /// </summary>
            public const string EXAUXACC1 = "ExAuxAcc1";

            /// <summary>
            /// 自由核算项10
            /// </summary>
            public const string EXAUXACC10 = "ExAuxAcc10";

            /// <summary>
            /// 自由核算项2
            /// </summary>
            public const string EXAUXACC2 = "ExAuxAcc2";

            /// <summary>
            /// 自由核算项3
            /// </summary>
            public const string EXAUXACC3 = "ExAuxAcc3";

            /// <summary>
            /// 自由核算项4
            /// </summary>
            public const string EXAUXACC4 = "ExAuxAcc4";

            /// <summary>
            /// 自由核算项5
            /// </summary>
            public const string EXAUXACC5 = "ExAuxAcc5";

            /// <summary>
            /// 自由核算项6
            /// </summary>
            public const string EXAUXACC6 = "ExAuxAcc6";

            /// <summary>
            /// 自由核算项7
            /// </summary>
            public const string EXAUXACC7 = "ExAuxAcc7";

            /// <summary>
            /// 自由核算项8
            /// </summary>
            public const string EXAUXACC8 = "ExAuxAcc8";

            /// <summary>
            /// 自由核算项9
            /// </summary>
            public const string EXAUXACC9 = "ExAuxAcc9";

            /// <summary>
            /// Column name for the original-currency amount.
            /// </summary>
            public const string ORIGAMOUNT = "OrigAmount";

            /// <summary>
            /// 期初余额
            /// </summary>
            public const string PERIODBEGINBALANCEAMOUNT = "PeriodBeginBalanceAmount";

            /// <summary>
            /// 期初余额原币
            /// </summary>
            public const string PERIODBEGINBALANCEORIGAMOUNT = "PeriodBeginBalanceOrigAmount";

            /// <summary>
            /// 期初数量
            /// </summary>
            public const string PERIODBEGINBALANCEQUANTITY = "PeriodBeginBalanceQuantity";
            /// <summary>
            /// Column name for the quantity field.
            /// </summary>
            public const string QUANTITY = "Quantity";

            /// <summary>
            /// 年初余额
            /// </summary>
            public const string YEARBEGINBALANCEAMOUNT = "YearBeginBalanceAmount";

            /// <summary>
            /// 年初余额原币
            /// </summary>
            public const string YEARBEGINBALANCEORIGAMOUNT = "YearBeginBalanceOrigAmount";

            /// <summary>
            /// 年初数量
            /// </summary>
            public const string YEARBEGINBALANCEQUANTITY = "YearBeginBalanceQuantity";
        }

        /// <summary>
        /// 现金流量期初数据列表列名称
        /// </summary>
        public static class CashFlowPeriodBeginColName
        {
            /// <summary>
            /// 现金流量期初金额
            /// </summary>
            public const string PERIODBEGINAMOUNT = "PeriodBeginAmount";
        }
    }
}
