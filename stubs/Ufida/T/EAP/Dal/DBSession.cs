// Stand-in for the platform's database session (Ufida.T.EAP.Dal.DBSession): runs the given SQL on PostgreSQL
// (Npgsql), rewritten just before it runs by SqlRewriter. Outside a transaction each statement takes a pooled
// connection of its own; between beginTransaction and commit/endTransaction/rollback they share one.
// Parameters added with addParamenter go with the next statement (write them @name in the SQL).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Npgsql;
using Ufida.T.EAP.Dal.Common;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Dal
{
    public class DBSession
    {
        private readonly string connectionString;
        private NpgsqlConnection connection;
        private NpgsqlTransaction transaction;
        private readonly List<DbParameter> parameters = new List<DbParameter>();

        public DBSession(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public void addParamenter(DbParameter parameter)
        {
            // a string goes untyped, as with addParamenter(name, value) below
            var npgsql = parameter as NpgsqlParameter;
            if (npgsql != null && npgsql.Value is string)
                npgsql.NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Unknown;
            parameters.Add(parameter);
        }

        /// <summary>A parameter for the next statement; a string goes untyped, so PostgreSQL takes it as a literal
        /// of the type the SQL needs there (as SQL Server converts it).</summary>
        public void addParamenter(string name, object value)
        {
            var parameter = new NpgsqlParameter(name, value ?? DBNull.Value);
            if (value is string)
                parameter.NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Unknown;
            parameters.Add(parameter);
        }

        public DbDataReader getReader(string sql)
        {
            NpgsqlCommand command = NewCommand(sql);
            try
            {
                return Run(command, () => command.ExecuteReader(transaction == null ? CommandBehavior.CloseConnection : CommandBehavior.Default));
            }
            catch (Exception)
            {
                Done(command);
                throw;
            }
        }

        /// <summary>A command to make parameters with (CreateParameter); the statement itself runs by the methods here.</summary>
        public DbCommand Command
        {
            get { return new NpgsqlCommand(); }
        }

        public DataTable findDataTable(string sql)
        {
            return findDataTable(sql, false);
        }

        /// <summary>The rows of the query. A number with more digits than a decimal holds (PostgreSQL keeps every digit of a product
        /// or a quotient, where SQL Server keeps at most 38 with fewer places) is read again rounded to 10 places.</summary>
        private DataTable findDataTable(string sql, bool rounded)
        {
            NpgsqlCommand command = NewCommand(sql);
            var columns = new List<string>();
            try
            {
                using (NpgsqlDataReader reader = Run(command, () => command.ExecuteReader()))
                {
                    try { return Fill(reader); }
                    catch (OverflowException) when (!rounded)
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                            columns.Add(reader.GetDataTypeName(i) == "numeric" ? "round(rounded." + reader.GetName(i) + ", 10) as " + reader.GetName(i) : "rounded." + reader.GetName(i));
                        foreach (NpgsqlParameter parameter in command.Parameters)
                            addParamenter(parameter.ParameterName, parameter.Value);
                    }
                }
            }
            finally { Done(command); }
            return findDataTable("select " + string.Join(", ", columns.ToArray()) + " from (" + sql + ") rounded", true);
        }

        public object findValue(string sql)
        {
            NpgsqlCommand command = NewCommand(sql);
            try { return Run(command, () => command.ExecuteScalar()); }
            finally { Done(command); }
        }

        public int executeNonQuery(string sql)
        {
            NpgsqlCommand command = NewCommand(sql);
            try { return Run(command, () => command.ExecuteNonQuery()); }
            finally { Done(command); }
        }

        public int execute(string sql)
        {
            return executeNonQuery(sql);
        }

        public UFTable findTable(string sql)
        {
            return new UFTable(findDataTable(sql));
        }

        /// <summary>The statement with the parameters given (named @name in the SQL).</summary>
        public int executeNonQuery(string sql, IDataParameter[] parameters)
        {
            foreach (IDataParameter parameter in parameters ?? new IDataParameter[0])
                addParamenter(parameter.ParameterName, parameter.Value == DBNull.Value ? null : parameter.Value);
            return executeNonQuery(sql);
        }

        public int executeNonQuery(SqlBranch sql)
        {
            return executeNonQuery(sql.SqlServer);
        }

        /// <summary>The rows as a list, each an object[] of its values.</summary>
        public System.Collections.IList find(string sql)
        {
            var rows = new System.Collections.ArrayList();
            foreach (DataRow row in findDataTable(sql).Rows)
                rows.Add(row.ItemArray);
            return rows;
        }

        public UFDataTable search(string sql)
        {
            return new UFDataTable(findDataTable(sql));
        }

        public UFDataTable search(SqlBranch sql)
        {
            return search(sql.SqlServer);
        }

        /// <summary>The columns of a table: columnname, typename, length, isnullable (one row each, in order).</summary>
        public DataTable TableFieldInfo(string tableName)
        {
            addParamenter("tablename", tableName.ToLowerInvariant());
            return findDataTable("select column_name as columnname, data_type as typename, character_maximum_length as length, is_nullable as isnullable"
                + " from information_schema.columns where table_schema = current_schema() and table_name = @tablename order by ordinal_position");
        }

        public int getCount(string tableName, string where)
        {
            return Convert.ToInt32(findValue("select count(*) from " + tableName + (string.IsNullOrEmpty(where) ? "" : " where " + where)));
        }

        public void beginTransaction()
        {
            if (transaction != null)
                return;
            connection = new NpgsqlConnection(connectionString);
            connection.Open();
            transaction = connection.BeginTransaction();
        }

        public void commit()
        {
            if (transaction != null)
                transaction.Commit();
            EndConnection();
        }

        public void endTransaction()
        {
            commit();
        }

        public void rollback()
        {
            if (transaction != null)
                transaction.Rollback();
            EndConnection();
        }

        /// <summary>Ends the session; a transaction still open is rolled back.</summary>
        public void close()
        {
            rollback();
        }

        private void EndConnection()
        {
            transaction = null;
            if (connection != null)
                connection.Dispose();
            connection = null;
        }

        private NpgsqlCommand NewCommand(string sql)
        {
            NpgsqlConnection conn = connection;
            if (conn == null)
            {
                conn = new NpgsqlConnection(connectionString);
                conn.Open();
            }
            var command = new NpgsqlCommand(SqlRewriter.Rewrite(sql), conn, transaction);
            command.Parameters.AddRange(parameters.ToArray());
            parameters.Clear();
            return command;
        }

        /// <summary>Runs the command; a parameter whose type the statement leaves open (@p is null or @p = '') goes again as
        /// text, as SQL Server takes it (not inside a transaction, which the failed statement ends).</summary>
        private T Run<T>(NpgsqlCommand command, Func<T> run)
        {
            for (int tries = 0; ; tries++)
            {
                try { return run(); }
                catch (PostgresException e) when (e.SqlState == "42P08" && transaction == null && tries < command.Parameters.Count && AsText(command, e.MessageText)) { }
                catch (PostgresException e) when (e.SqlState == "42804" && transaction == null && tries < 50 && TypedNull(command, e)) { }
            }
        }

        /// <summary>A null of a union's branch that PostgreSQL took as text against another branch's type ("UNION types timestamp
        /// and text cannot be matched", at the null) goes again as a null of that type, as SQL Server types it.</summary>
        private static bool TypedNull(NpgsqlCommand command, PostgresException e)
        {
            var match = System.Text.RegularExpressions.Regex.Match(e.MessageText, @"^(?:UNION|CASE) types (.+) and text cannot be matched");
            string sql = command.CommandText;
            int at = e.Position - 1;
            if (!match.Success || e.Statement == null || e.Statement.SQL != sql || at < 0 || at + 4 > sql.Length
                || string.Compare(sql, at, "null", 0, 4, StringComparison.OrdinalIgnoreCase) != 0)
                return false;
            command.CommandText = sql.Substring(0, at) + "cast(null as " + match.Groups[1].Value + ")" + sql.Substring(at + 4);
            return true;
        }

        private static bool AsText(NpgsqlCommand command, string message)
        {
            var match = System.Text.RegularExpressions.Regex.Match(message, @"\$(\d+)");
            int n = match.Success ? int.Parse(match.Groups[1].Value) - 1 : -1;
            foreach (NpgsqlStatement statement in command.Statements)
            {
                if (n >= 0 && n < statement.InputParameters.Count && statement.InputParameters[n].NpgsqlDbType != NpgsqlTypes.NpgsqlDbType.Text)
                {
                    statement.InputParameters[n].NpgsqlDbType = NpgsqlTypes.NpgsqlDbType.Text;
                    return true;
                }
            }
            return false;
        }

        private void Done(NpgsqlCommand command)
        {
            if (transaction == null)
                command.Connection.Dispose();
            command.Dispose();
        }

        /// <summary>The columns declared as tinyint (the schema's domain over smallint), read once.</summary>
        private static HashSet<string> tinyIntColumns;

        private HashSet<string> TinyIntColumns()
        {
            if (tinyIntColumns == null)
            {
                using (var conn = new NpgsqlConnection(connectionString))
                using (var command = new NpgsqlCommand("select distinct column_name from information_schema.columns where domain_name = 'tinyint'", conn))
                {
                    conn.Open();
                    var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    using (NpgsqlDataReader reader = command.ExecuteReader())
                        while (reader.Read())
                            names.Add(reader.GetString(0));
                    tinyIntColumns = names;
                }
            }
            return tinyIntColumns;
        }

        /// <summary>The rows as a DataTable; a repeated column name gets a number, as SqlDataAdapter does; a tinyint column gives bytes,
        /// as SQL Server's does.</summary>
        private DataTable Fill(DbDataReader reader)
        {
            var table = new DataTable();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i), unique = name;
                for (int n = 1; table.Columns.Contains(unique); n++)
                    unique = name + n;
                Type type = reader.GetFieldType(i);
                table.Columns.Add(unique, type == typeof(short) && TinyIntColumns().Contains(name) ? typeof(byte) : type);
            }
            var values = new object[reader.FieldCount];
            table.BeginLoadData();
            while (reader.Read())
            {
                reader.GetValues(values);
                table.Rows.Add(values);
            }
            table.EndLoadData();
            return table;
        }
    }
}
