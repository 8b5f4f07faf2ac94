// Stand-in for the class that ASP.NET generates from site/Global.asax (ASP.global_asax), which the precompiled pages name as the type of
// their ApplicationInstance property; at run time ASP.NET generates its own.
namespace ASP
{
    public class global_asax : global::System.Web.HttpApplication
    {
    }
}
