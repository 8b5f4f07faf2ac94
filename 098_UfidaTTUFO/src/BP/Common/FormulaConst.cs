namespace Ufida.T.TUFO.BP.Common
{
    /// <summary>
    /// facade for const of public used in formulafunction common
    /// </summary>
    public class FormulaConst
    {
        #region public const

        /// <summary>
        /// Optimization modes used elsewhere in formula evaluation: none, or by account.
        /// </summary>
        public enum OptimizationType { NO, ACCOUNT };

        /// <summary>
        /// Direction values as plain lowercase text; EnumChinese holds the Chinese forms for
        /// display.
        /// </summary>
        public static class EnumDirection
        {
            /// <summary>
            /// Debit
            /// </summary>
            public const string DEBIT = "debit";

            /// <summary>
            /// Credit
            /// </summary>
            public const string CREDIT = "credit";
        }

        /// <summary>
        /// Auxiliary-accounting ID column names. Their casing differs from some of the values in
        /// FormulaConstants.AuxiliaryFieldMapping.
        /// </summary>
        public static class EnumAuxAccID
        {
            /// <summary>
            /// DepartmentID
            /// </summary>
            public const string IDAUXACCDEPARTMENT = "idauxAccDepartment";

            /// <summary>
            /// idauxAccPerson
            /// </summary>
            public const string IDAUXACCPERSON = "idauxAccPerson";

            /// <summary>
            /// idauxAccCustomer
            /// </summary>
            public const string IDAUXACCCUSTOMER = "idauxAccCustomer";

            /// <summary>
            /// idauxAccSupplier
            /// </summary>
            public const string IDAUXACCSUPPLIER = "idauxAccSupplier";

            /// <summary>
            /// idauxAccInventory
            /// </summary>
            public const string IDAUXACCINVENTORY = "idauxAccInventory";

            /// <summary>
            /// idauxAccProject
            /// </summary>
            public const string IDAUXACCPROJECT = "idauxAccProject";

            /// <summary>
            /// idexauxacc1
            /// </summary>
            public const string IDEXAUXACC1 = "idexauxacc1";

            /// <summary>
            /// idexauxacc2
            /// </summary>
            public const string IDEXAUXACC2 = "idexauxacc2";

            /// <summary>
            /// idexauxacc3
            /// </summary>
            public const string IDEXAUXACC3 = "idexauxacc3";

            /// <summary>
            /// idexauxacc4
            /// </summary>
            public const string IDEXAUXACC4 = "idexauxacc4";

            /// <summary>
            /// idexauxacc5
            /// </summary>
            public const string IDEXAUXACC5 = "idexauxacc5";

            /// <summary>
            /// idexauxacc6
            /// </summary>
            public const string IDEXAUXACC6 = "idexauxacc6";

            /// <summary>
            /// idexauxacc7
            /// </summary>
            public const string IDEXAUXACC7 = "idexauxacc7";

            /// <summary>
            /// idexauxacc8
            /// </summary>
            public const string IDEXAUXACC8 = "idexauxacc8";

            /// <summary>
            /// idexauxacc9
            /// </summary>
            public const string IDEXAUXACC9 = "idexauxacc9";

            /// <summary>
            /// idexauxacc10
            /// </summary>
            public const string IDEXAUXACC10 = "idexauxacc10";
        }

        /// <summary>
        /// DTO type names for auxiliary-accounting items, given as plain strings.
        /// </summary>
        public static class EnumAuxAccDTOName
        {
            /// <summary>
            /// DepartmentDTO
            /// </summary>
            public const string DEPARTMENTDTO = "DepartmentDTO";

            /// <summary>
            /// PersonDTO
            /// </summary>
            public const string PERSONDTO = "PersonDTO";

            /// <summary>
            /// PartnerDTO
            /// </summary>
            public const string PARTNERDTO = "PartnerDTO";

            /// <summary>
            /// InventoryDTO
            /// </summary>
            public const string INVENTORYDTO = "InventoryDTO";

            /// <summary>
            /// ProjectDTO
            /// </summary>
            public const string PROJECTDTO = "ProjectDTO";

            /// <summary>
            /// WarehouseDTO
            /// </summary>
            public const string WAREHOUSEDTO = "WarehouseDTO";

            /// <summary>
            /// InvLocationDTO
            /// </summary>
            public const string INVLOCATIONDTO = "InvLocationDTO";

            /// <summary>
            /// ExpenseItemDTO
            /// </summary>
            public const string EXPENSEITEMDTO = "ExpenseItemDTO";

            /// <summary>
            /// IncomeDTO
            /// </summary>
            public const string INCOMEDTO = "IncomeDTO";

            /// <summary>
            /// InventoryClassDTO
            /// </summary>
            public const string INVENTORYCLASSDTO = "InventoryClassDTO";
            
            /// <summary>
            /// PartnerClassDTO
            /// </summary>
            public const string PARTNERCLASSDTO = "PartnerClassDTO";

            /// <summary>
            /// CostItemDTO
            /// </summary>
            public const string COSTITEMDTO = "CostItemDTO";

            /// <summary>
            /// ProductProcessDTO
            /// </summary>
            public const string PRODUCTPROCESSDTO = "ProductProcessDTO";

            /// <summary>
            /// DocumentsUsageDTO
            /// </summary>
            public const string DOCUMENTSUSAGEDTO = "DocumentsUsageDTO";

            /// <summary>
            /// RdStyleDTO
            /// </summary>
            public const string RDSTYLEDTO = "RdStyleDTO";

            /// <summary>
            /// SettleStyleDTO
            /// </summary>
            public const string SETTLESTYLEDTO = "SettleStyleDTO";

            /// <summary>
            /// DistrictDTO
            /// </summary>
            public const string DISTRICTDTO = "DistrictDTO";

            /// <summary>
            /// ProjectClassDTO
            /// </summary>
            public const string PROJECTCLASSDTO = "ProjectClassDTO";

            /// <summary>
            /// BankAccountDTO
            /// </summary>
            public const string BANKACCOUNTDTO = "BankAccountDTO";

            /// <summary>
            /// UserDTO
            /// </summary>
            public const string USERDTO = "UserDTO";

            /// <summary>
            /// UserDefineArticleDTO
            /// </summary>
            public const string USERDEFINEARTICLEDTO = "UserDefineArticleDTO";
        }

        public static class EnumGetValue
        {
            /// <summary>
            /// localCurrency
            /// </summary>
            public const string LOCALCURRENCY = "localCurrency";

            /// <summary>
            /// originalCurrency
            /// </summary>
            public const string ORIGINALCURRENCY = "originalCurrency";
        }

        /// <summary>
        /// Report keyword names; PeriodBase compares against "keymonth" ignoring case. KEYDEPTNAME
        /// and KEYDEPTCODE are mixed case.
        /// </summary>
        public static class EnumKeyWords
        {
            /// <summary>
            /// Year
            /// </summary>
            public const string KEYYEAR = "keyyear";

            /// <summary>
            /// Month
            /// </summary>
            public const string KEYMONTH = "keymonth";

            /// <summary>
            /// Proof
            /// </summary>
            public const string KEYPROOF = "keyproof";

            /// <summary>
            /// DeptName
            /// </summary>
            public const string KEYDEPTNAME = "KeyDeptName";

            /// <summary>
            /// DeptCode
            /// </summary>
            public const string KEYDEPTCODE = "KeyDeptCode";

            /// <summary>
            /// 期间模式
            /// </summary>
            public const string ISCONTAIN = "iscontain";
        }

        /// <summary>
        /// Note that SLASH holds a double quote and POWER holds "*". CONTAINS "=" and EQUAL "=="
        /// are the only match types SummaryMatchingTypeBase accepts.
        /// </summary>
        public static class EnumSpecialCharacter
        {
            /// <summary>
            /// PLUS
            /// </summary>
            public const string PLUS = "+";

            /// <summary>
            /// MINUS
            /// </summary>
            public const string MINUS = "-";

            /// <summary>
            /// POWER
            /// </summary>
            public const string POWER = "*";

            /// <summary>
            /// DIVIDE
            /// </summary>
            public const string DIVIDE = "/";

            /// <summary>
            /// SLASH 
            /// </summary>
            public const string SLASH = "\"";

            /// <summary>
            /// FORE_PAREN
            /// </summary>
            public const string FORE_PAREN = "[";

            /// <summary>
            /// BACK_PAREN
            /// </summary>
            public const string BACK_PAREN = "]";

            /// <summary>
            /// Y
            /// </summary>
            public const string Y = "Y";

            /// <summary>
            /// N
            /// </summary>
            public const string N = "N";

            /// <summary>
            /// =
            /// </summary>
            public const string CONTAINS = "=";

            /// <summary>
            /// ==
            /// </summary>
            public const string EQUAL = "==";
        }

        /// <summary>
        /// Chinese keyword text; MONTHCHN "月" is the same literal PeriodBase.Verify accepts.
        /// </summary>
        public static class EnumChinese
        {
            /// <summary>
            /// 年
            /// </summary>
            public const string YEARCHN = "年";

            /// <summary>
            /// 上年
            /// </summary>
            public const string PREVIOUSYEARCHN = "上年";


            /// <summary>
            /// 月
            /// </summary>
            public const string MONTHCHN = "月";

            /// <summary>
            /// 上月
            /// </summary>
            public const string PREVIOUSMONTHCHN = "上月";

            /// <summary>
            /// 借
            /// </summary>
            public const string DEBIT = "借";

            /// <summary>
            /// 贷
            /// </summary>
            public const string CREDIT = "贷";
        }

        #endregion
    }
}
