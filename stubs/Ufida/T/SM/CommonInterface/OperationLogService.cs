// Stand-in for the platform's operation-log service: writes an entry, with the signed-in user, to the table eap_operationlog.
using System;
using System.Web;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.SM.CommonInterface
{
    public class OperationLogService : IOperationLogService
    {
        public void AddLog(BringType bringType, string moduleName, string menuCode, string optName, Status status, string objectName = "", string description = "")
        {
            var user = HttpContext.Current == null || HttpContext.Current.Session == null ? null : HttpContext.Current.Session["UserInfo"] as UserInfo;
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@userid", user == null ? null : user.UserID);
            session.addParamenter("@bringtype", bringType.ToString());
            session.addParamenter("@modulename", moduleName);
            session.addParamenter("@menucode", menuCode);
            session.addParamenter("@optname", optName);
            session.addParamenter("@status", status.ToString());
            session.addParamenter("@objectname", objectName);
            session.addParamenter("@description", description);
            session.addParamenter("@logtime", DateTime.Now);
            session.executeNonQuery("insert into eap_operationlog (userid, bringtype, modulename, menucode, optname, status, objectname, description, logtime)"
                + " values (@userid, @bringtype, @modulename, @menucode, @optname, @status, @objectname, @description, @logtime)");
        }
    }
}
