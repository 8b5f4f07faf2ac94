// Stand-in for the platform's approval-workflow scheme service: a document type's scheme is the XML in eap_wfsolution.
using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.WF.Interface
{
    public class WFSolutionService : IWFSolutionService
    {
        /// <summary>The scheme of the document type, "" when it has none.</summary>
        public string GetWFSolutionXMLByBizCode(string bizCode)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@bizcode", bizCode);
            return session.findValue("select xml from eap_wfsolution where bizcode = @bizcode") as string ?? "";
        }

        public void SaveWFSolution(string bizCode, string xml)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@bizcode", bizCode);
            session.addParamenter("@xml", xml);
            session.executeNonQuery("delete from eap_wfsolution where bizcode = @bizcode; insert into eap_wfsolution (bizcode, xml) values (@bizcode, @xml)");
        }
    }
}
