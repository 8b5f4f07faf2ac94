/*
 * Runs a request in process through HttpHandleFactory, with no web server. Send copies the headers
 * and adds form headers when there is a body. It then builds this SimpleWorkerRequest, wraps it in
 * an HttpContext and asks the factory for a handler. The handler runs with HttpContext.Current
 * set, and the text it writes is returned. The overrides below give the runtime the stored verb,
 * body, server name and headers. The static constructor sets the application paths before any
 * request exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;
using Ufida.T.EAP.TPCloudAppHandle;

namespace Data.Tests
{
    /// <summary>A request to 086's handler factory, as the site maps it, answered into a string.</summary>
    internal class Http : SimpleWorkerRequest
    {
        /// <summary>
        /// Either "GET" or "POST", as Send chooses it.
        /// </summary>
        private readonly string verb;
        /// <summary>
        /// The form body as UTF-8 bytes; it is never null.
        /// </summary>
        private readonly byte[] body;
        /// <summary>
        /// Request headers by exact name; the default comparer is case-sensitive, so keys must use
        /// the standard casing.
        /// </summary>
        private readonly Dictionary<string, string> headers;
        private readonly string server;

        static Http()
        {
            // the application the request runs in, as a host sets it (Mono's configuration reads it during a request)
            AppDomain.CurrentDomain.SetData(".appPath", Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
        }

        /// <summary>
        /// The page path loses its leading slash because SimpleWorkerRequest takes it relative to
        /// the application root "/". For example, "/TPCloud/host" becomes "TPCloud/host".
        /// </summary>
        private Http(string path, string verb, string body, Dictionary<string, string> headers, TextWriter output, string server)
            : base("/", Path.GetTempPath(), path.TrimStart('/'), "", output)
        {
            this.server = server;
            this.verb = verb;
            // A null body becomes an empty array, so GetPreloadedEntityBody never returns null.
            this.body = Encoding.UTF8.GetBytes(body ?? "");
            this.headers = headers;
        }

        public static string Send(string path, Dictionary<string, string> headers, string formBody = null, string server = "127.0.0.1")
        {
            var output = new StringWriter();
            // The headers are copied so the form headers added here never change the caller's
            // dictionary, which a test may reuse.
            headers = new Dictionary<string, string>(headers);
            if (formBody != null)
            {
                headers["Content-Type"] = "application/x-www-form-urlencoded";
                // The length counts UTF-8 bytes, the same encoding the constructor uses for the
                // body. For example, "orgId=x" is 7 bytes.
                headers["Content-Length"] = Encoding.UTF8.GetByteCount(formBody).ToString();
            }
            // A form body makes the request a POST; without one it is a GET.
            var request = new Http(path, formBody == null ? "GET" : "POST", formBody, headers, output, server);
            var context = new HttpContext(request);
            IHttpHandler handler = new HttpHandleFactory().GetHandler(context, request.verb, context.Request.RawUrl, null);
            // Current is set only once the handler exists and is always cleared in finally, so a
            // failing request leaves no context behind for later tests.
            HttpContext.Current = context;
            try
            {
                handler.ProcessRequest(context);
                // The flush pushes the buffered response out through the worker request into the
                // StringWriter read below.
                context.Response.Flush();
            }
            finally
            {
                HttpContext.Current = null;
            }
            return output.ToString();
        }

        public override string GetHttpVerbName() { return verb; }
        /// <summary>
        /// Virtual paths map under the temp folder, the same physical root given to the base
        /// constructor.
        /// </summary>
        public override string MapPath(string virtualPath) { return Path.Combine(Path.GetTempPath(), virtualPath.TrimStart('/')); }
        public override string GetServerName() { return server; }
        public override byte[] GetPreloadedEntityBody() { return body; }
        /// <summary>
        /// The whole body is already in memory, so the runtime reads it from GetPreloadedEntityBody
        /// and never asks for more.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }

        /// <summary>
        /// The runtime asks for known headers by index. The index is turned into its standard name,
        /// such as "Content-Type", and looked up in the dictionary.
        /// </summary>
        public override string GetKnownRequestHeader(int index)
        {
            string value;
            return headers.TryGetValue(GetKnownRequestHeaderName(index), out value) ? value : null;
        }

        public override string GetUnknownRequestHeader(string name)
        {
            string value;
            return headers.TryGetValue(name, out value) ? value : null;
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            // Only headers without a known index, such as authInfo, are listed here, so no header
            // is reported twice.
            return headers.Where(h => GetKnownRequestHeaderIndex(h.Key) < 0).Select(h => new[] { h.Key, h.Value }).ToArray();
        }
    }
}
