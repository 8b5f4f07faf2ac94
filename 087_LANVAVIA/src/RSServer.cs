/*
 * Chooses the base URLs that pages use for static resources and scripts. InitResourceServer takes
 * RSURL and JSRSURL from the query string, drops any value that IsAllowedServer rejects, and
 * stores the rest in session. ResourcePath and JSResourcePath read those session values and fall
 * back to RootPath. getUrl and RegJS move page-resolved URLs onto those bases. GetRSURL supplies
 * the one configured absolute server that is accepted.
 */
using System;
using System.Linq;
using Ufida.T.EAP.Account.Interface;
using System.Web;
using System.Web.Caching;
using Ufida.T.EAP.Data;
using AjaxPro;
using System.Web.UI;

public static class RSServer
{
    /// <summary>
    /// Shared by all requests; it is filled only when a Page resolved the root, and never cleared
    /// afterwards.
    /// </summary>
    private static string _rootPath = null;
    private static IBack back = (IBack)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IBack));

    /// <summary>
    /// 初始化资源server
    /// </summary>
    public static void InitResourceServer()
    {
        string rsUrl = null;
        if (HttpContext.Current.Request.QueryString["RSURL"] != null)
            rsUrl = HttpContext.Current.Server.UrlDecode(HttpContext.Current.Request.QueryString["RSURL"] ?? "");
        string jsRSURL = null;
        if (HttpContext.Current.Request.QueryString["JSRSURL"] != null)
            jsRSURL = HttpContext.Current.Server.UrlDecode(HttpContext.Current.Request.QueryString["JSRSURL"] ?? "");
        // A rejected value becomes null, which InitResourceServer(string, string, string) treats
        // as keeping the current session value.
        if (!IsAllowedServer(rsUrl))
            rsUrl = null;
        if (!IsAllowedServer(jsRSURL))
            jsRSURL = null;
        // With no usable JSRSURL, scripts follow the resource server, and the AJAX script server
        // always matches the JS one; if both are null nothing is stored.
        if (jsRSURL == null)
            jsRSURL = rsUrl;

        string ajaxJSRSURL = null;
        ajaxJSRSURL = jsRSURL;
        InitResourceServer(rsUrl, jsRSURL, ajaxJSRSURL);
    }

    /// <summary>
    /// Null passes because it means no change. A path with one leading slash stays on this host,
    /// while "//" or "/\" can be read by browsers as a reference to another host. Anything else
    /// must equal the configured server, ignoring case, so when GetRSURL returns "" every absolute
    /// URL is refused. Example: "/static/" passes and "//static/" fails.
    /// </summary>
    private static bool IsAllowedServer(string url)
    {
        if (url == null)
            return true;
        if (url.StartsWith("/") && !url.StartsWith("//") && !url.StartsWith("/\\"))
            return true;
        string configured = GetRSURL();
        return configured.Length != 0 && string.Equals(url, configured, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// 用指定的URL初始化资源server
    /// </summary>
    /// <param name="rsUrl">静态资源SERVER</param>
    /// <param name="jsUrl">JS脚本SERVER</param>
    /// <param name="ajaxJsUrl">AJAX脚本SERVER</param>
    public static void InitResourceServer(string rsUrl, string jsUrl, string ajaxJsUrl)
    {
        if (rsUrl != null)
            HttpContext.Current.Session["RSURL"] = rsUrl;
        if (jsUrl != null)
            HttpContext.Current.Session["JSRSURL"] = jsUrl;
        if (ajaxJsUrl != null)
            HttpContext.Current.Session["AJAXJSRSURL"] = ajaxJsUrl;
    }

    /// <summary>
    /// 获取对JS脚本url进行处理后的url
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static string RegJS(string url)
    {
        Page page = HttpContext.Current.CurrentHandler as Page;
        if (page == null)
            return url;

        string finalUrl = page.ResolveUrl(url);
        // Moves the URL onto the JS server when that server differs from the root and the URL is
        // not already under it. Example: with root "/app/" and JS path "/js/", "~/a.js" resolves
        // to "/app/a.js". Dropping the root's five characters leaves "a.js", so the result is
        // "/js/a.js". Substring assumes the resolved URL starts with RootPath.
        if (JSResourcePath != RootPath && finalUrl.IndexOf(JSResourcePath, StringComparison.CurrentCultureIgnoreCase) != 0) { finalUrl = JSResourcePath + finalUrl.Substring(RootPath.Length); }
        return finalUrl;

    }

    /// <summary>
    /// 获取对脚本url进行处理后的url
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static string getUrl(string url)
    {
        Page page = HttpContext.Current.CurrentHandler as Page;
        if (page == null)
            return url;

        string finalUrl = page.ResolveUrl(url);
        if (ResourcePath != RootPath && finalUrl.IndexOf(ResourcePath, StringComparison.CurrentCultureIgnoreCase) != 0) { finalUrl = ResourcePath + finalUrl.Substring(RootPath.Length); }
        return finalUrl;
    }

    public static string ResourcePath
    {
        get
        {
            string resourcePath = RootPath;
            if (HttpContext.Current.Session["RSURL"] != null)
                resourcePath = string.Concat(HttpContext.Current.Session["RSURL"]);
            return resourcePath;
        }
    }

    /// <summary>
    /// Js资源文件路径
    /// </summary>
    public static string JSResourcePath
    {
        get
        {
            string resourcePath = RootPath;
            if (HttpContext.Current.Session["JSRSURL"] != null)
                resourcePath = string.Concat(HttpContext.Current.Session["JSRSURL"]);
            return resourcePath;
        }
    }

    /// <summary>
    /// 网站相对根路径
    /// </summary>
    public static string RootPath
    {
        get
        {
            string rootPath = _rootPath;
            if (rootPath == null)
            {
                Page page = HttpContext.Current.CurrentHandler as Page;
                if (page != null)
                    rootPath = page.ResolveUrl("~/");
                else if (HttpContext.Current.Request.ApplicationPath == "/")
                {
                    // Without a Page, a site at the server root gets an absolute URL built from
                    // the request's host and port, and a virtual directory gets its path plus "/".
                    // These results are not cached, so a later call from a Page still resolves and
                    // caches the root.
                    rootPath = "Http://" + HttpContext.Current.Request.Url.Authority + "/";
                }
                else
                    rootPath = (HttpContext.Current.Request.ApplicationPath + "/");
                if (page != null)
                    _rootPath = rootPath;
            }
            return rootPath;
        }
    }

    /// <summary>
    /// 提供给页面调用的获取资源服务器路径
    /// </summary>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public static string GetRSURL()
    {
        // Returns "" unless the RSSERVER lookup has a first row whose second column converts to 1;
        // in that case the first column is the URL. Any exception is swallowed and also yields "".
        string RSURL = "";
        try
        {
            string codeinfoname = "RSSERVER";
            UFTable result = back.GetPrintAdditionalInfo(codeinfoname);
            if (result.Count != 0)
            {
                string url = result.DataTable.Rows[0][0].ToString();
                int state = Convert.ToInt32(result.DataTable.Rows[0][1]);
                if (state == 1) 
                { 
                    RSURL = url; 
                }
            }
        }
        catch (Exception ex)
        { }
        return RSURL;
    }

}
