// Stand-in for the platform's edition control (implements Ufida.T.SM.VersionControl.Interface.IVersionControl): the version of an
// account set is eap_account.versionno of its row.
using Ufida.T.EAP.Dal;

namespace Ufida.T.SM.VersionControl.Interface
{
    public class VersionControlService : IVersionControl
    {
        public void VersionControl(Ufida.T.EAP.DataStruct.Context.AccountStruct account)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("ds", account.DsName ?? "");
            session.addParamenter("version", account.VersionNum ?? "");
            session.executeNonQuery("update eap_account set versionno = @version where datasource = @ds");
        }
    }
}
