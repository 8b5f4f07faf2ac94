/*
 * Looks up one project row by code in the database named by the network-join channel's
 * configuration and copies its fields into a server DTO. The data-source name is a static field
 * filled by the first constructor, and later instances reuse it without asking the channel again.
 * The reader is closed on every path, and failures are logged before being rethrown.
 */
using System;
using System.Linq;
using Ufida.T.EAP.MDD.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Dal.Common;
using Ufida.T.EAP.Logging;
using System.Data.Common;
using Ufida.T.EAP.NetJoin.DTO;
using Ufida.T.EAP.NetJoin.Interface;


namespace Ufida.T.EAP.Package.BE
{
    public class MelrilinServerBE
    {
        //日志服务
        private ILog log = LogManager.GetLogger(typeof(MelrilinServerBE));
        /// <summary>
        /// Set only while empty, so the database name read by the first instance is used by all
        /// later ones.
        /// </summary>
        private static string dataSource = string.Empty;
        private INetJoinChannel channelSrv = Aop.ServiceFactory.getService<INetJoinChannel>();
       
        public MelrilinServerBE()
        {
            if (string.IsNullOrEmpty(dataSource))
            {
                dataSource = channelSrv.GetConfig().CldServer.DataBase;

            }

        }
        /// <summary>
        /// 根据编码获取TPLUS服务器信息
        /// </summary>
        /// <param name="orgid">编码</param>
        /// <returns>详细信息，包括TPLUS的版本信息</returns>
        public TPServerDTO GetMelrilinServerByCode(string orgid)
        {
            TPServerDTO tpdto = new TPServerDTO();
            EnterpriseInfo enterprise = new EnterpriseInfo();
            try
            {

                // Single quotes in the code are doubled, so ab'c becomes 'ab''c'. A null code is
                // queried as an empty string.
                string strSql = "select code,name,MelrilinVersion,MelrilinVersionNo,Host,Port,LoginUrl,ProductVersion from AA_Project where Code=" + "'" + (orgid ?? string.Empty).Replace("'", "''") + "'";
                DBSession dbSession = DBSessionFactory.getDBSession(dataSource);
                DbDataReader read=dbSession.getReader(strSql);
                try
                {
                    // Each returned row adds the enterprise object to the DTO. With no matching
                    // row, this method adds nothing to the DTO.
                    while (read.Read())
                    {
                        tpdto.MAC = read["name"].ToString();
                        enterprise.EntId = read["code"].ToString();
                        enterprise.MelrilinVersion = read["MelrilinVersion"].ToString();
                        enterprise.MelrilinVersionNo = read["MelrilinVersionNo"].ToString();
                        enterprise.ProductVersion = read["ProductVersion"].ToString();

                        tpdto.Enterprise.Add(enterprise);
                    }
                }
                catch (Exception ex)
                {
                    // A read failure is logged here and logged again by the outer catch before it
                    // reaches the caller.
                    log.Error(ex.Message);
                    throw ex;
                }
                finally
                {
                    // Runs whether reading succeeded or threw, so the reader does not stay open
                    // after an exception.
                    if (read != null && !(read.IsClosed))
                    {
                        read.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                throw ex;
            }

            return tpdto;
        }

    }
}
