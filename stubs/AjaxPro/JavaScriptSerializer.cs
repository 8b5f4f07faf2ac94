// Stand-in for AjaxPro's JavaScriptSerializer: writes an object as JSON (Newtonsoft.Json does the work).
using Newtonsoft.Json;

namespace AjaxPro
{
    public static class JavaScriptSerializer
    {
        public static string Serialize(object o)
        {
            return JsonConvert.SerializeObject(o);
        }

        /// <summary>An object written member by member, as Serialize does.</summary>
        public static string SerializeCustomObject(object o)
        {
            return Serialize(o);
        }
    }
}
