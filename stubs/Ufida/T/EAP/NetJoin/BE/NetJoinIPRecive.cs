// Stand-in for the cloud link's registry of customer servers (the platform's implementation of INetJoinIPRecive),
// kept in the cloud database's enterprise table (aa_project: code, host, port). The registering server names its
// enterprise code (the tplusserver header of 086's HostRegistHandle).
using System;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.NetJoin.Interface;

namespace Ufida.T.EAP.NetJoin.BE
{
    public class NetJoinIPRecive : INetJoinIPRecive
    {
        public void RegCleintHost(string tplushost, string ip)
        {
            DBSession session = DBSessionFactory.getDBSession(ConfigManager.GetInstance().GetConfig().CldServer.DataBase);
            session.addParamenter("ip", ip);
            session.addParamenter("code", tplushost);
            if (session.executeNonQuery("update aa_project set host=@ip where code=@code") == 0)
                throw new Exception("Enterprise " + tplushost + " does not exist");
        }

        public string GetMelrilinHost(string orgId)
        {
            DBSession session = DBSessionFactory.getDBSession(ConfigManager.GetInstance().GetConfig().CldServer.DataBase);
            session.addParamenter("code", orgId);
            DataTable table = session.findDataTable("select host, port from aa_project where code=@code");
            if (table.Rows.Count == 0 || string.IsNullOrEmpty(table.Rows[0]["host"] as string))
                throw new Exception("Enterprise " + orgId + " has no registered server");
            string port = table.Rows[0]["port"] as string;
            return "http://" + table.Rows[0]["host"] + (string.IsNullOrEmpty(port) ? "" : ":" + port);
        }

        /// <summary>The addresses are kept in the database as they register: nothing to load ahead.</summary>
        public void StartLoading()
        {
        }
    }
}
