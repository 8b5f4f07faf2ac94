/*
 * Helpers that reach the started site over HTTP and write rows straight into its database. Post
 * sends a UTF-8 body with optional headers and returns the reply text even for error statuses;
 * Ajax and the SOAP tests build on it. The assembly attribute runs tests one at a time, since they
 * share rows and files.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Ufida.T.EAP.Dal;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WebParts.Tests
{
    /// <summary>Requests to the started site (scripts/start.sh; UFIDAT_SITE_URL, default http://127.0.0.1:8080/) and rows for it.</summary>
    internal static class Site
    {
        /// <summary>
        /// Trims any trailing slash and then adds one, so root ends in exactly one slash either
        /// way.
        /// </summary>
        private static readonly string root = (Environment.GetEnvironmentVariable("UFIDAT_SITE_URL") ?? "http://127.0.0.1:8080/").TrimEnd('/') + "/";

        public static string Post(string path, string body, string contentType, params string[] headers)
        {
            var request = (HttpWebRequest)WebRequest.Create(root + path);
            request.Method = "POST";
            request.ContentType = contentType;
            // Headers arrive as alternating name and value; an odd count leaves headers[i + 1] out
            // of range.
            for (int i = 0; i < headers.Length; i += 2)
                request.Headers[headers[i]] = headers[i + 1];
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            using (Stream s = request.GetRequestStream())
                s.Write(bytes, 0, bytes.Length);
            try
            {
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch (WebException e) when (e.Response != null)
            {
                using (var reader = new StreamReader(e.Response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
        }

        /// <summary>Calls an [AjaxMethod] through the ajaxpro handler; the JSON it answers.</summary>
        public static string Ajax(string type, string method, string json)
        {
            // The method is named in the X-AjaxPro-Method header, and the JSON goes as the
            // plain-text body.
            return Post("ajaxpro/" + type + ".ashx", json, "text/plain; charset=utf-8", "X-AjaxPro-Method", method);
        }

        public static void Sql(string sql, params object[] values)
        {
            DBSession session = DBSessionFactory.getDBSession();
            // The value at index i is bound as @pi, so the first value is written as @p0 in the
            // SQL.
            for (int i = 0; i < values.Length; i++)
                session.addParamenter("@p" + i, values[i]);
            session.executeNonQuery(sql);
        }
    }
}
