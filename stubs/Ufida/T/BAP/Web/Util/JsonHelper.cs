// Stand-in for the platform's JSON helper (Ufida.T.BAP.Web.Util.JsonHelper): reads the JSON the page's script sends into the type named.
namespace Ufida.T.BAP.Web.Util
{
    public static class JsonHelper
    {
        public static object AjaxProDeSerialize(string json, System.Type type)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject(json, type);
        }
    }
}
