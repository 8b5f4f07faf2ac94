// Stand-in for the platform's SQL per database kind (Ufida.T.EAP.Dal.SqlBranch): one text for SQL Server, one for the
// desktop (Access) database. The data stand-in stands for SQL Server, so the session runs the first.
namespace Ufida.T.EAP.Dal
{
    public class SqlBranch
    {
        public SqlBranch(string sqlServer, string other)
        {
            SqlServer = sqlServer;
            Other = other;
        }

        public string SqlServer { get; private set; }
        public string Other { get; private set; }
    }
}
