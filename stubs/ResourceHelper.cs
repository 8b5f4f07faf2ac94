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

    /// <summary>Gives the page's script the texts of these modules (rows of eap_resource), as the object Resource_&lt;module&gt; of key: text.</summary>
    public static void RegisterJSResource(this System.Web.UI.Page page, params string[] modules)
    {
        foreach (string module in modules)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@module", module);
            var script = new System.Text.StringBuilder("var Resource_" + module + " = {");
            foreach (System.Data.DataRow row in session.findDataTable("select key, value from eap_resource where module = @module").Rows)
                script.Append("'" + System.Web.HttpUtility.JavaScriptStringEncode(row[0].ToString()) + "':'" + System.Web.HttpUtility.JavaScriptStringEncode(row[1].ToString()) + "',");
            page.ClientScript.RegisterClientScriptBlock(typeof(ResourceHelper), "Resource_" + module, script.ToString().TrimEnd(',') + "};", true);
        }
    }

    /// <summary>The texts of these modules for the page's script, as RegisterJSResource gives them.</summary>
    public static void RegisterHeadResource(this System.Web.UI.Page page, params string[] modules)
    {
        RegisterJSResource(page, modules);
    }
}
