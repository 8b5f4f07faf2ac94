// Stand-in for AjaxPro's JavaScriptDeserializer: reads an object of a given type from JSON (Newtonsoft.Json does the work).
using System;
using Newtonsoft.Json;

namespace AjaxPro
{
    public static class JavaScriptDeserializer
    {
        public static object DeserializeFromJson(string json, Type type)
        {
            return JsonConvert.DeserializeObject(json, type);
        }

        public static T DeserializeFromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
