// Stand-in for the platform's resource reader (ResourceHelper): the text of a resource key of a module, from the table eap_resource; null when there is none.
using Ufida.T.EAP.Dal;

public static class ResourceHelper
{
    public static string GetResourceValue(string module, string key)
    {
        DBSession session = DBSessionFactory.getDBSession();
        session.addParamenter("@module", module);
        session.addParamenter("@key", key);
        return session.findValue("select value from eap_resource where module = @module and key = @key") as string;
    }
}
