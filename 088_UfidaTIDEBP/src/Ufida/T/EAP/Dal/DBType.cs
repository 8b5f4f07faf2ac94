using System.Data.OleDb;
using Ufida.T.EAP.Utils;
using Ufida.T.EAP.GarbageCollection;
using Ufida.T.EAP.Query.ITF;
using Ufida.T.EAP.DTO.ITF;
using Ufida.T.EAP.DTO;
using Ufida.T.EAP.DTOPersister;
using Ufida.T.EAP.Query;
using Ufida.T.EAP.ConstantSet;
using Ufida.T.EAP.ConstantSet.Constant;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.EAP.Dal
{
    /// <summary>
    /// 数据库类型的枚举
    /// </summary>
    public enum DBType
    {
        /// <summary>
        /// SqlServer的数据库
        /// </summary>
        mssqlserver = 0,
        /// <summary>
        /// Access的数据库
        /// </summary>
        access = 1,
        /// <summary>
        /// ORACLE的数据库
        /// </summary>
        oracle = 2,
        /// <summary>
        /// MYSQL的数据库
        /// </summary>
        mysql = 3,
        /// <summary>
        /// ODBC的数据库
        /// </summary>
        odbc = 4
    }

}
