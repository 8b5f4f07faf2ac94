// Stand-in for AjaxPro's handler factory (ajaxpro/*.ashx): "ajaxpro/<type>,<assembly>.ashx" with the X-AjaxPro-Method header calls that
// [AjaxMethod] with the arguments of the JSON body and writes its result as JSON, with the session when the method or its type asks for it;
// without the header it writes the type's client-side proxy, and ajaxpro/core.ashx the call function the proxies use (a call carries its
// page's query string, which the controllers read: SearchStyle=Advanced once the search dialog has reloaded a list).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AjaxPro
{
    public class AjaxHandlerFactory : IHttpHandlerFactory
    {
        private const string Core = "var AjaxPro={call:function(url,method,names,args){var cb=args.length>names.length?args[names.length]:null;"
            + "var o={};for(var i=0;i<names.length;i++)o[names[i]]=args[i];var x=new XMLHttpRequest();x.open('POST',url+location.search,cb!=null);"
            + "x.setRequestHeader('X-AjaxPro-Method',method);x.setRequestHeader('Content-Type','text/plain; charset=utf-8');"
            + "var done=function(){var r=JSON.parse(x.responseText);r={value:r&&r.error?null:r,error:r&&r.error?r.error:null};if(cb)cb(r);return r;};"
            + "if(cb){x.onload=done;x.send(JSON.stringify(o));return null;}x.send(JSON.stringify(o));return done();}};";

        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            string name = Path.GetFileNameWithoutExtension(context.Request.FilePath);
            // Only core and prototype are answered, both with the one small call script above;
            // AjaxPro itself sends separate, fuller scripts under those names, and a name it also
            // serves, such as converter, is looked up as a type here instead.
            if (name == "core" || name == "prototype")
                return new ScriptHandler(Core);
            Type type = FindType(name);
            if (type == null)
                throw new HttpException(404, "ajaxpro: type not found: " + name);
            string methodName = context.Request.Headers["X-AjaxPro-Method"];
            if (string.IsNullOrEmpty(methodName))
                return new ScriptHandler(Proxy(type, context.Request.FilePath));
            MethodInfo method = type.GetMethods().FirstOrDefault(m => m.Name == methodName && m.IsDefined(typeof(AjaxMethodAttribute), true));
            if (method == null)
                throw new HttpException(404, "ajaxpro: no AjaxMethod " + methodName + " on " + type.FullName);
            var requirement = ((AjaxMethodAttribute)method.GetCustomAttributes(typeof(AjaxMethodAttribute), true)[0]).RequireSessionState;
            // a plain [AjaxMethod] gets AjaxPro's default, a read-write session (read-only on a read-only session type)
            if (requirement == HttpSessionStateRequirement.None)
                requirement = typeof(IReadOnlySessionState).IsAssignableFrom(type) ? HttpSessionStateRequirement.Read : HttpSessionStateRequirement.ReadWrite;
            if (requirement == HttpSessionStateRequirement.ReadWrite)
                return new SessionHandler(type, method);
            if (requirement == HttpSessionStateRequirement.Read)
                return new ReadOnlySessionHandler(type, method);
            return new MethodHandler(type, method);
        }

        public void ReleaseHandler(IHttpHandler handler)
        {
        }

        private static Type FindType(string name)
        {
            int comma = name.IndexOf(',');
            string typeName = comma < 0 ? name : name.Substring(0, comma);
            Type type = comma < 0 ? null : Type.GetType(typeName + ", " + name.Substring(comma + 1), false, true);
            return type ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName, false, true)).FirstOrDefault(t => t != null);
        }

        private static string Proxy(Type type, string url)
        {
            var ns = (AjaxNamespaceAttribute)Attribute.GetCustomAttribute(type, typeof(AjaxNamespaceAttribute));
            string name = ns != null ? ns.ClientNamespace : type.FullName;
            var script = new StringBuilder("var " + name.Replace(".", "_") + "={");
            foreach (MethodInfo m in type.GetMethods().Where(m => m.IsDefined(typeof(AjaxMethodAttribute), true)).GroupBy(m => m.Name).Select(g => g.First()))
            {
                string names = JsonConvert.SerializeObject(m.GetParameters().Select(p => p.Name));
                script.Append(m.Name + ":function(){return AjaxPro.call('" + url + "','" + m.Name + "'," + names + ",arguments);},");
            }
            return script.Append("url:'" + url + "'};").ToString();
        }

        private class ScriptHandler : IHttpHandler
        {
            private readonly string script;

            public ScriptHandler(string script)
            {
                this.script = script;
            }

            public bool IsReusable { get { return false; } }

            public void ProcessRequest(HttpContext context)
            {
                context.Response.ContentType = "application/x-javascript";
                context.Response.Write(script);
            }
        }

        private class MethodHandler : IHttpHandler
        {
            private readonly Type type;
            private readonly MethodInfo method;

            public MethodHandler(Type type, MethodInfo method)
            {
                this.type = type;
                this.method = method;
            }

            public bool IsReusable { get { return false; } }

            public void ProcessRequest(HttpContext context)
            {
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                context.Response.ContentType = "application/json";
                context.Response.Cache.SetNoStore();
                try
                {
                    JObject json = string.IsNullOrWhiteSpace(body) ? new JObject() : JObject.Parse(body);
                    object[] args = method.GetParameters().Select(p => json[p.Name] == null || json[p.Name].Type == JTokenType.Null
                        ? (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)
                        : json[p.Name].ToObject(p.ParameterType)).ToArray();
                    // A page that left its controller in the session (under the type's name) has its ajax calls answered by it.
                    object kept = context.Session == null ? null : context.Session[type.FullName];
                    // AjaxPro creates a fresh instance of the type for every call; this stub does
                    // so only when the session holds no instance of the type, so state kept in the
                    // session carries over between calls.
                    object target = method.IsStatic ? null : type.IsInstanceOfType(kept) ? kept : Activator.CreateInstance(type);
                    object result = method.Invoke(target, args);
                    context.Response.Write(JsonConvert.SerializeObject(result));
                }
                catch (Exception e)
                {
                    Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    context.Response.Write(JsonConvert.SerializeObject(new { error = new { Message = inner.Message, Type = inner.GetType().FullName } }));
                }
            }
        }

        private class SessionHandler : MethodHandler, IRequiresSessionState
        {
            public SessionHandler(Type type, MethodInfo method) : base(type, method)
            {
            }
        }

        private class ReadOnlySessionHandler : MethodHandler, IReadOnlySessionState
        {
            public ReadOnlySessionHandler(Type type, MethodInfo method) : base(type, method)
            {
            }
        }
    }
}
