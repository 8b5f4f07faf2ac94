// Stand-in for the platform's session factory (Ufida.T.EAP.Dal.DBSessionFactory): sessions on the data stand-in,
// PostgreSQL through Npgsql. The connection is a setting: the environment variable UFIDAT_DB or the appSetting
// "UfidaT.DB" (an Npgsql connection string); else 127.0.0.1, port UFIDAT_DB_PORT (5433), database UFIDAT_DB_NAME
// (ufidat), user postgres: the cluster that scripts/db.sh starts. The account and the control database are one.
using System;
using System.Configuration;
using Npgsql;

namespace Ufida.T.EAP.Dal
{
    public static class DBSessionFactory
    {
        private static string connectionString;

        /// <summary>The connection string, read from the settings once.</summary>
        public static string ConnectionString
        {
            get
            {
                if (connectionString != null)
                    return connectionString;
                string cs = System.Environment.GetEnvironmentVariable("UFIDAT_DB");
                if (string.IsNullOrEmpty(cs))
                    cs = ConfigurationManager.AppSettings["UfidaT.DB"];
                if (string.IsNullOrEmpty(cs))
                    cs = "Host=127.0.0.1;Port=" + (System.Environment.GetEnvironmentVariable("UFIDAT_DB_PORT") ?? "5433")
                        + ";Database=" + (System.Environment.GetEnvironmentVariable("UFIDAT_DB_NAME") ?? "ufidat") + ";Username=postgres";
                return connectionString = cs;
            }
        }

        /// <summary>The database the connection string names (what a data source left empty means).</summary>
        public static string DefaultDataBase
        {
            get { return new NpgsqlConnectionStringBuilder(ConnectionString).Database; }
        }

        public static DBSession getDBSession()
        {
            return new DBSession(ConnectionString);
        }

        /// <summary>A session on the named database of the same server.</summary>
        public static DBSession getDBSession(string dataSource)
        {
            var builder = new NpgsqlConnectionStringBuilder(ConnectionString);
            if (!string.IsNullOrEmpty(dataSource))
                builder.Database = dataSource;
            return new DBSession(builder.ConnectionString);
        }

        public static DBSession getUserCtrlTranSession()
        {
            return getDBSession();
        }

        public static DBSession getUserCtrlTranSession(string dataSource)
        {
            return getDBSession(dataSource);
        }

        /// <summary>A session on the named database of the data stand-in's own server: the server and account named
        /// are not reached (the program reaches no other address). SQL Server's system database master is the configured one,
        /// where the server's catalog (pg_database) is read as well.</summary>
        public static DBSession getDBSession(Ufida.T.EAP.Dict.DBType dbType, string server, string dataBase, string user, string password)
        {
            return getDBSession(string.Equals(dataBase, "master", StringComparison.OrdinalIgnoreCase) ? null : dataBase);
        }
    }
}
