/*
 * Builds a named parameter for an ADO.NET command through the command's own CreateParameter, so
 * the parameter type matches the command's provider; the parameter is returned without being added
 * to the command.
 */
using System;
using System.Data.SqlClient;

namespace Ufida.T.TUFO.BP.Formula.Base
{
    public static class DbParameterHelper
    {
        /// <summary>
        /// 创建DB参数
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parameterName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static System.Data.Common.DbParameter CreateParameter(System.Data.Common.DbCommand command, string parameterName, object value)
        {
            // A null command or a null or empty name throws NullReferenceException carrying the
            // argument name, before any parameter is created.
            if (command == null)
            {
                throw new NullReferenceException("command");
            }
            if (string.IsNullOrEmpty(parameterName))
            {
                throw new NullReferenceException("parameterName");
            }
            System.Data.Common.DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = parameterName;
            // ADO.NET reads a null Value as no value supplied, so null is mapped to DBNull.Value
            // to send SQL NULL.
            parameter.Value = value == null ? DBNull.Value : value;
            return parameter;
        }
    }
}
