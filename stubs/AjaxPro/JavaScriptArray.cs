// Stand-in for AjaxPro's JavaScriptArray: a JSON array argument of an [AjaxMethod], enumerated as its items.
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AjaxPro
{
    public class JavaScriptArray : IJavaScriptObject, IEnumerable
    {
        private readonly JArray array;

        public JavaScriptArray(JArray array)
        {
            this.array = array;
        }

        public string Value { get { return array.ToString(Formatting.None); } }

        public IEnumerator GetEnumerator()
        {
            return array.Select(JavaScriptObject.Wrap).GetEnumerator();
        }
    }
}
