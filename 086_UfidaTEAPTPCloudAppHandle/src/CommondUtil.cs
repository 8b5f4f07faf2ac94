/*
 * Static helpers for web request handling: splitting a URL query into a lower-cased key map,
 * picking a client IP from proxy headers and server variables, checking a Base64 payload whose
 * leading hash must match the MD5 of its remainder and then pulling appkey and orgId out of it,
 * and reading a raw request body as UTF-8 text. The helpers share no state apart from the logger.
 */
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Aop.Encrypt;
using Ufida.T.EAP.NetJoin.Utility;
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;

namespace Ufida.T.EAP.TPCloudAppHandle
{
    public class CommondUtil
    {
        /// <summary>
        /// Logger used by GetIPAddress to record the message and stack trace of any exception it
        /// catches.
        /// </summary>
        static ILog logSrv = LogManager.GetLogger(typeof(CommondUtil));
        /// <summary>
        /// 解析url参数
        /// </summary>
        /// <param name="url">url串</param>
        /// <returns>参数字典类型，KEY:参数名称，VALUE:参数值</returns>
        public static Dictionary<string, string> ParseUrl(string url)
        {
            Dictionary<string, string> dicParams = new Dictionary<string, string>();
            try
            {
                string _url = url;
                if (_url.IndexOf("?") > -1)
                {
                    // The fragment end counts only when a '#' follows the '?'. For "a?x=1#f" the
                    // query is "x=1"; for "a#f?x=1" it runs to the end of the string.
                    int end = _url.LastIndexOf("#") > _url.IndexOf("?") ? _url.LastIndexOf("#") : _url.Length;
                    string queryString = _url.Substring(_url.IndexOf("?") + 1, end - _url.IndexOf("?") - 1);
                    foreach (string kvstr in queryString.Split('&'))
                    {
                        var keyValue = kvstr.Split('=');
                        // Keys are trimmed and lower-cased, and the first value wins. "?A=1&a=2"
                        // yields a=1. Values are kept as they are.
                        if (!dicParams.ContainsKey(keyValue[0].ToLower().Trim()))
                        {
                            dicParams.Add(keyValue[0].ToLower().Trim(), keyValue[1]);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return dicParams;
        }

        public static string GetIPAddress()
        {
            string ip = "";

            try
            {
                if (HttpContext.Current == null || HttpContext.Current.Request == null || HttpContext.Current.Request.ServerVariables == null)
                {
                    return "";
                }

                // Sources are tried in order: the Cdn-Src-Ip header, then X-Forwarded-For, then
                // REMOTE_ADDR. The first non-empty value is returned unchanged, so it may hold a
                // comma-separated list.
                ip = HttpContext.Current.Request.Headers["Cdn-Src-Ip"];
                if (!string.IsNullOrEmpty(ip))
                {
                    return ip;
                }

                ip = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (!string.IsNullOrEmpty(ip))
                {
                    return ip;
                }

                if (HttpContext.Current.Request.ServerVariables["HTTP_VIA"] != null)
                {
                    ip = HttpContext.Current.Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                    if (ip == null)
                        ip = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                }
                else
                {
                    ip = HttpContext.Current.Request.ServerVariables["REMOTE_ADDR"];
                }

                // The comparison ignores case, so "Unknown" also falls back to UserHostAddress.
                if (string.Compare(ip, "unknown", true) == 0)
                    return HttpContext.Current.Request.UserHostAddress;

                return ip;
            }
            catch (Exception e)
            {
                logSrv.Error(e.Message);
                logSrv.Error(e.StackTrace);
            }

            // When an exception is caught, this returns whatever ip held at that moment, and that
            // may be "" or a header value.
            return ip;
        }

        /// <summary>
        /// The decoded text must have the form "&lt;hash&gt;,&lt;rest&gt;", where hash equals
        /// EndMD5(rest) without regard to case. Only on a match are appKey and orgId set and true
        /// returned.
        /// </summary>
        public static bool CheckSec(string data, ref string appKey, ref string orgId)
        {
            if (!string.IsNullOrEmpty(data))
            {
                string jsonstr = EncryptUtils.DecodeBase64(data);

                int sepindex = jsonstr.IndexOf(",");
                string originalSecurityCode = jsonstr.Substring(0, sepindex);
                string orstr = jsonstr.Substring(sepindex + 1);
                //校验逻辑
                if (string.Compare(TSecurity.EndMD5(orstr), originalSecurityCode, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    int startpos = jsonstr.IndexOf("appkey");
                    int startposOrgId = jsonstr.IndexOf("orgId");
                    // The offset 9 skips `appkey":"`, so the value runs up to the next double
                    // quote.
                    string csstr = jsonstr.Substring(startpos + 9);
                    int endpos = csstr.IndexOf("\"");
                    appKey = csstr.Substring(0, endpos);
                    // The offset 8 skips `orgId":"`. If one extra character sits after the colon,
                    // such as `orgId": "x"`, the text starts with a quote instead. The endpos==0
                    // branch then moves one more character.
                    csstr = jsonstr.Substring(startposOrgId + 8);
                    endpos = csstr.IndexOf("\"");
                    //如果开头为 " 则重新计算
                    if (endpos == 0)
                    {
                        csstr = jsonstr.Substring(startposOrgId + 9);
                        endpos = csstr.IndexOf("\"");
                    }
                    orgId = csstr.Substring(0, endpos);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public static bool CheckSec(string data, string body, int versionno, string orgId)
        {
            if (!string.IsNullOrEmpty(data))
            {
                string jsonstr = TSecurity.DecodeBase64(data);

                int sepindex = jsonstr.IndexOf(",");
                string originalSecurityCode = jsonstr.Substring(0, sepindex);
                string orstr = jsonstr.Substring(sepindex + 1);
                //校验逻辑
                if (string.Compare(TSecurity.EndMD5(orstr), originalSecurityCode, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    string appKey = string.Empty, signedOrgId = string.Empty;
                    // The hash has already been checked here. The first overload decodes and
                    // checks it again with EncryptUtils, then extracts orgId, which must exactly
                    // equal the caller's orgId.
                    return CheckSec(data, ref appKey, ref signedOrgId) && signedOrgId == orgId;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        private static byte[] GetPostInput(System.Web.HttpContext context)
        {
            System.IO.Stream sm = context.Request.InputStream;
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            byte[] buffer = new byte[65536];
            int bytesWereRead = 0;
            // The body is copied in 64 KB chunks until Read returns 0, so a body of any length is
            // collected whole in memory.
            while ((bytesWereRead = sm.Read(buffer, 0, buffer.Length)) > 0)
            {
                ms.Write(buffer, 0, bytesWereRead);
            }
            byte[] whole_stream_data = ms.ToArray();
            ms.Close();
            return whole_stream_data;
        }

        public static string GetInputData(System.Web.HttpContext context)
        {
            byte[] whole_stream_data = GetPostInput(context);
            // The bytes are always read as UTF-8, whatever charset the request declares.
            string inputData = Encoding.UTF8.GetString(whole_stream_data);
            return inputData;
        }

    }
}
