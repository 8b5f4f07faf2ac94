// Stand-in implementation of the workflow audit service: a task waiting on a user is a row of eap_wftask with handled = 0.
namespace Ufida.T.EAP.WF.Interface
{
    public class WFAuditService : IWFAuditService
    {
        public bool CheckHasUnHandledWFTasksByUserID(string userId)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@userid", userId ?? "");
            return session.getCount("eap_wftask", "lower(userid) = lower(@userid) and handled = 0") > 0;
        }
    }
}
