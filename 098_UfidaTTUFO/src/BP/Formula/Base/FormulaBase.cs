/*
 * Base formula that queries a table filtered by a list of IParameter objects, each supplying its
 * own check and SQL fragment. Result() runs Verify, builds "select * from" Tablename plus "where
 * 1=1", appends every parameter's SqlWhere prefixed by " and ", then the raw Condition, and runs
 * the text on a session from DBSessionFactory. The overload instead fills a caller's SQL template
 * with a quoted account list and totals the fetched rows per account into ResultUFTable.
 * ResultUFTable is a Code/Amount table that each call clears and refills. GetBeginDate gives
 * derived formulas the account enable date as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using Ufida.T.TUFO.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Dal.MainDB.DTO;

namespace Ufida.T.TUFO.BP.Formula.Base
{
    public class FormulaBase : IForumula
    {
        /// <summary>
        /// 表名 
        /// </summary>
        private string _tablename;
        /// <summary>
        /// Result() returns null without querying when this is null or empty.
        /// </summary>
        public string Tablename
        {
            get { return _tablename; }
            set { _tablename = value; }
        }

        /// <summary>
        /// 一般条件
        /// </summary>
        string _condition;
        /// <summary>
        /// Appended verbatim after the parameter clauses with no separator, so the text must begin
        /// with its own " and ..." to form valid SQL.
        /// </summary>
        public string Condition
        {
            get { return _condition; }
            set { _condition = value; }
        }

        
        /// <summary>
        /// Backing field for DB; stays null until the getter first runs.
        /// </summary>
        DBSession _DB;
        /// <summary>
        /// 数据库访问
        /// </summary>
        protected DBSession DB
        {
            // Lazily opens a session on first read and reuses it afterwards; the private setter
            // likewise swaps a null assignment for a fresh session.
            get
            {
                if (_DB == null)
                {
                    _DB = DBSessionFactory.getDBSession();
                }
                return _DB;
            }
            private set
            {
                if (value == null)
                {
                    _DB = DBSessionFactory.getDBSession();
                }
                else
                {
                    _DB = value;
                }
            }
        }

        /// <summary>
        /// Lazily created so Verify, CombinationSql and FormulaVerify can always loop over it;
        /// assigning null makes the next read create a new empty list.
        /// </summary>
        private List<IParameter> _argslists;
        /// <summary>
        /// 辅助参数列表
        /// </summary>
        public List<IParameter> Argslists
        {
            get
            {
                if (_argslists == null)
                {
                    _argslists = new List<IParameter>();
                }
                return _argslists;
            }
            set { _argslists = value; }
        }

        //结果
        private UFTable _resultUFTable;
        public UFTable ResultUFTable
        {
            // Built on first use with two string columns, Code and Amount, which the Result
            // overload fills one row per account.
            get
            {
                if (_resultUFTable == null)
                {
                    _resultUFTable = new UFTable();
                    DataTable dt = new DataTable();
                    dt.Columns.Add("Code", Type.GetType("System.String"));
                    dt.Columns.Add("Amount", Type.GetType("System.String"));
                    _resultUFTable.DataTable = dt;
                    return _resultUFTable;
                }
                return _resultUFTable;
            }
            private set
            {
                // A null assignment rebuilds the same empty two-column table instead of storing
                // null.
                if (value == null)
                {
                    _resultUFTable = new UFTable();
                    DataTable dt = new DataTable();
                    dt.Columns.Add("Code", Type.GetType("System.String"));
                    dt.Columns.Add("Amount", Type.GetType("System.String"));
                    _resultUFTable.DataTable = dt;
                }
                else
                {
                    _resultUFTable = value;
                }
            }
        }

        /// <summary>
        /// 参数验证
        /// </summary>
        public virtual void Verify()
        {
            // The bool from each parameter is ignored here, so only an exception thrown by a
            // parameter stops the query; FormulaVerify is the variant that reports failure.
            foreach (IParameter Args in Argslists)
            {
                Args.Verify();
            }
        }

        /// <summary>
        /// 获得拼接sql
        /// </summary>
        /// <returns></returns>
        public virtual string CombinationSql()
        {
            // Example: parameters returning " year='Y'" and " code in(1001)" give " and  year='Y'
            // and  code in(1001)", ready to follow "where 1=1".
            StringBuilder str = new StringBuilder();
            foreach (IParameter Args in Argslists)
            { 
                str.Append(" and " + Args.SqlWhere());
            }
            return str.ToString();
        }


        /// <summary>
        /// 公式合法性验证
        /// </summary>
        /// <returns></returns>
        public virtual bool FormulaVerify()
        {
            foreach (IParameter Args in Argslists)
            {
                // Stops at the first parameter that fails, so later parameters are not checked.
                if (!Args.Verify())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 结果(普通)
        /// </summary>
        /// <returns></returns>
        public virtual UFTable Result()
        {
            // Verify runs before any SQL is built.
            Verify();
            UFTable result = null;
            if (this.Tablename != null && Tablename.Length > 0)
            {
                // With Tablename "T", two parameter clauses and Condition " and x=1", the final
                // text is "select * from T where 1=1  and <p1> and <p2> and x=1".
                string strsql = "select * from " + Tablename;
                strsql += " where 1=1 ";
                string str = CombinationSql();
                if (str.Length > 0)
                {
                    strsql += str;
                }

                if (Condition != null && Condition.Length > 0)
                {
                    strsql += Condition;
                }

                // Runs on a session taken straight from DBSessionFactory, not on the DB property.
                return DBSessionFactory.getDBSession().findTable(strsql);
                
            }
            // Reached only when Tablename is null or empty, so the result is null.
            return result;
        }

        /// <summary>
        /// sql must hold a {0} placeholder for the quoted account list; totalFeild is the
        /// DataTable.Compute expression applied to the fetched rows, which need a Code column for
        /// the filter.
        /// </summary>
        public virtual UFTable Result(DBSession db, string sql, string[] accountArray, string totalFeild)
        {
            Verify();
            // Clearing first keeps rows from a previous call on the same instance out of this
            // result.
            ResultUFTable.DataTable.Clear();
            

            if (accountArray != null && accountArray.Length > 0)
            {
                // Each code has its single quotes doubled and is wrapped in quotes; for
                // {"1001","10'02"} this gives '1001','10''02'. A null entry joins as an empty
                // string, giving ''.
                string str = "'" + string.Join("','", accountArray.Select(code => code == null ? null : code.Replace("'", "''"))) + "'";
                string strsql = string.Format(sql, str);
                System.Data.DataTable ndt = db.findDataTable(strsql);

                // One output row per input entry, in input order; duplicates in accountArray
                // produce duplicate rows.
                for (int i = 0; i < accountArray.Length; i++)
                {
                    System.Data.DataRow row = ResultUFTable.DataTable.NewRow();
                    row["Code"] = accountArray[i];
                    // A prefix match, so "10" also totals rows whose Code is "1001" or "100201".
                    string strFilter = string.Format("Code LIKE '{0}%'", accountArray[i]);
                    // Compute returns DBNull when no row matches the filter, which leaves Amount
                    // empty for that account.
                    row["Amount"] = ndt.Compute(totalFeild, strFilter);
                    ResultUFTable.DataTable.Rows.Add(row);
                }
            }
            // A null or empty accountArray returns the cleared, empty table without querying.
            return ResultUFTable;
        }
 
        /// <summary>
        /// 获取启用日期
        /// </summary>
        /// <returns></returns>
        protected string GetBeginDate()
        {
            // Resolves the enable-setting service through the service factory, then reads the
            // account info for the StdAccount key first.
            Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable ifunctionenable = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable>() as Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable;
            Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accInfoDTO = ifunctionenable.GetAccountInfo("SM", "StdAccount");
            if (accInfoDTO == null || accInfoDTO.EnablePeriod == null)
                accInfoDTO = ifunctionenable.GetAccountInfo("SM", "Ledger");
            // The custom format keeps only the date and writes the time as midnight, for example
            // "yyyy-MM-dd 00:00:00".
            string strBeginDate = accInfoDTO.EnablePeriod.BeginDate.ToString("yyyy-MM-dd 00:00:00");
            return strBeginDate;
        }

    }
}
