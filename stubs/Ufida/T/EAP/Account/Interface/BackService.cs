// Stand-in implementation of the back-office settings service (IBack): the print settings are rows of eap_printadditionalinfo.
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Account.Interface
{
    public class BackService : IBack
    {
        /// <summary>The setting's value and state (1 in use).</summary>
        public UFTable GetPrintAdditionalInfo(string code)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@code", code);
            return new UFTable(session.findDataTable("select value, state from eap_printadditionalinfo where code = @code"));
        }
    }
}
