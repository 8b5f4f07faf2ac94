// Stand-in for AjaxPro's JavaScriptObject: a JSON object argument of an [AjaxMethod], its members read by name (Newtonsoft.Json holds it).
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AjaxPro
{
    [JsonConverter(typeof(JavaScriptObject.Converter))]
    public class JavaScriptObject : IJavaScriptObject
    {
        private readonly JToken token;

        public JavaScriptObject(JToken token)
        {
            this.token = token;
        }

        public string Value { get { return token.ToString(Formatting.None); } }

        /// <summary>The member, or null when the object has none of that name.</summary>
        public IJavaScriptObject this[string name]
        {
            get
            {
                JToken member = token[name];
                return member == null ? null : Wrap(member);
            }
        }

        internal static IJavaScriptObject Wrap(JToken token)
        {
            if (token is JArray)
                return new JavaScriptArray((JArray)token);
            // Any non-array token, even a string, number or boolean, becomes a JavaScriptObject in
            // this stub; AjaxPro uses JavaScriptString, JavaScriptNumber and JavaScriptBoolean for
            // those.
            return new JavaScriptObject(token);
        }

        private class Converter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(JavaScriptObject);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return new JavaScriptObject(JToken.Load(reader));
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteRawValue(((JavaScriptObject)value).Value);
            }
        }
    }
}
